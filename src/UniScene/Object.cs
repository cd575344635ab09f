/*
 * Scene object entity with empty state hooks that ObjectState calls on entering, refreshing and
 * leaving a state; subclasses override them.
 */
using System;
using UnityEngine;

namespace UniScene
{
    public class Object : Entity
    {
        public virtual void OnEnterState(uint id, object arg) { }
        public virtual void OnRefreshState(uint id, object arg) { }
        public virtual void OnExitState(uint id, object arg) { }
    }
}
