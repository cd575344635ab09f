using System;
using System.Collections.Generic;
using UnityEngine;
using UniScene;
using PelnoTra;

namespace MapElement
{
    public class SceneObject : MonoBehaviour
    {

            public virtual void Deserialize(BinaryReader p0) { }
        public virtual T GetComponents<T>() { return default(T); }
        public virtual void LoadData(BinaryReader p0) { }
        public virtual void SaveData(BinaryWriter p0) { }
        public virtual void Serialize(BinaryWriter p0) { }
        public bool m_debugDraw;
        public int m_id;
        public string m_name;
        public object m_scene;
        public object scene;
        public object transform;
    }
}
