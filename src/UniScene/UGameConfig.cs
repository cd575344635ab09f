using System;
using System.Collections.Generic;
using UnityEngine;
using PelnoTra;
using Common;
using UICommon;
using UniScene;

public class UGameConfig : MonoBehaviour
{

        public static UGameConfig Instance;
        public object m_cameraShakeCurve;
        public object m_cameraShakeCurveTime;
        public object m_cameraShakePower;
        public object m_cameraShakeTime;
    }
