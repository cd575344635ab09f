// Stand-in for the Xffect effect library (namespace Xft): effect components that keep their
// settings; nothing is rendered here.
using UnityEngine;

namespace Xft
{
	/// <summary>One emitted particle of an effect layer.</summary>
	public class EffectNode
	{
		public Transform ClientTrans;
	}

	/// <summary>An Xffect effect; MyCamera is the camera its billboards face.</summary>
	public class XffectComponent : MonoBehaviour
	{
		public Camera MyCamera;
	}

	/// <summary>One layer of an effect; its nodes follow ClientTransform.</summary>
	public class EffectLayer : MonoBehaviour
	{
		public Transform ClientTransform;
		public EffectNode[] ActiveENodes;
		public EffectNode[] AvailableENodes;

		/// <summary>Makes the layer and all its nodes follow the client.</summary>
		public void SetClient(Transform client)
		{
			ClientTransform = client;
			if (ActiveENodes != null)
				for (int i = 0; i < ActiveENodes.Length; ++i)
					if (ActiveENodes[i] != null) ActiveENodes[i].ClientTrans = client;
			if (AvailableENodes != null)
				for (int i = 0; i < AvailableENodes.Length; ++i)
					if (AvailableENodes[i] != null) AvailableENodes[i].ClientTrans = client;
		}
	}
}
