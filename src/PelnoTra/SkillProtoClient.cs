using System;
using System.Collections.Generic;
using UnityEngine;
using UniScene;
using Common;
using UICommon;
using Database;
using Network.Messages;
using PelnoTra;

public class SkillProtoClient
{

        public object m_baseData;
        public int m_cd;
        public object m_damageType;
        public object m_isAoe;
        public object m_level;
        public object m_needWeaponType;
        public object m_school;
        public object m_skillType;
        public object m_targetSearchType;
        public object m_targetType;
    }
