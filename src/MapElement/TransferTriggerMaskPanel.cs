using System;
using System.Collections.Generic;
using UnityEngine;
using UniScene;
using PelnoTra;
using UICommon;
using Common;

public class TransferTriggerMaskPanel : UIScene
{

}
