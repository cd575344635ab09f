using UnityEngine;

namespace CommonTools
{
    /// <summary>
    /// Puts the ring effect that marks a ready skill or a highlighted button on a button: a copy
    /// of the ring prefab, made a child of the button, sized to it and drawn at the given depth.
    /// </summary>
    public class UIBtnEffectTool : Singleton<UIBtnEffectTool>
    {
        public const string RingPrefabPath = "UI/Effect/SkillRing";

        public GameObject AddSkillRingAsChild(GameObject parent, int depth, Vector2? ringSize)
        {
            if (parent == null)
            {
                return null;
            }
            // Without a size the ring keeps the prefab's own (100 x 100).
            Vector2 size = ringSize ?? new Vector2(100f, 100f);
            GameObject prefab = Resources.Load(RingPrefabPath) as GameObject;
            GameObject ring = prefab != null ? Object.Instantiate(prefab) as GameObject : new GameObject("SkillRing");
            ring.name = "SkillRing";
            ring.transform.parent = parent.transform;
            ring.transform.localPosition = Vector3.zero;
            ring.transform.localRotation = Quaternion.identity;
            ring.transform.localScale = new Vector3(size.x / 100f, size.y / 100f, 1f);
            ring.layer = parent.layer;
            UIWidget widget = ring.GetComponent<UIWidget>();
            if (widget != null)
            {
                widget.depth = depth;
            }
            return ring;
        }
    }
}
