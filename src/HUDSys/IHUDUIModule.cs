/*
 * Declares what a HUD UI module exposes: four transform nodes (cache, removable and immovable show
 * layers, template library), its width and height, and a shutdown switch.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Database;
using Network.Messages;

namespace HUDSys
{
    public interface IHUDUIModule
    {
        Transform UINodeCache { get; }
        Transform UINodeRemovableShow { get; }
        Transform UINodeImmovableShow { get; }
        Transform UINodeTemplateLib { get; }
        float Width { get; }
        float Height { get; }
        void ShutDown(bool value);
    }
}
