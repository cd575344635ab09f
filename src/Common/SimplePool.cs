using System;
using System.Collections.Generic;
using UnityEngine;

namespace Common
{
    public class SimplePool<T> where T : new()
    {

            public object sharedInstance;
    }
}
