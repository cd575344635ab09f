/*
 * A UI widget that emits one quad at GameUtil.Impossible_Position_UIDimensions, with zero UVs and
 * a nearly transparent colour, which gives it a place in a draw call. Whenever that draw call's
 * render queue changes, the queue is copied to every material on the Renderer components found
 * under the widget at Awake, so those effects sort with the surrounding UI.
 */
using System;
using UnityEngine;
using Common;

public class UIEffect : UIWidget {
    private const bool msr_debug = false;
    private int m_renderQueue = 1000;
    public override Material material {
        get {
            // The material is created on first access; if the shader is not found it stays null,
            // and OnAwake then destroys the widget.
            if (m_material == null) {
                var shader = Shader.Find("Ares/VertexLit/Diffuse");
                if (shader != null) {
                    m_material = new Material(shader);
                }
            }
            return m_material;
        }
        set { m_material = value; }
    }

    public GameObject basedRenderQueueUIWidget;

    private Material m_material;
    private Renderer[] childrenRenderers;
    protected override void OnAwake() {
        base.OnAwake();
        color = new Color(1, 1, 1, 0.01f);
        if (material == null) {
            DestroyObj(this);
            return;
        }

        // Renderers are gathered once, so children added later keep their own render queue.
        if (childrenRenderers == null) {
            childrenRenderers = transform.GetComponentsInChildren<Renderer>();
        }
    }

    protected override void OnStart() {
        color = new Color(1, 1, 1, 0.005f);
        base.OnStart();
    }

    protected override void OnUpdate() {
        base.OnUpdate();
        // Only a change triggers the copy, so m_renderQueue starting at 1000 forces one update
        // unless the draw call already uses 1000.
        if (drawCall != null && drawCall.renderQueue != m_renderQueue) {
            SetRenderQueueToObject();
        }
    }

    void SetRenderQueueToObject() {
        if (drawCall != null) m_renderQueue = drawCall.renderQueue;
        Log(string.Format("Name[{0}] Queue[{1}] --Frame[{2}]", gameObject.name, m_renderQueue, Time.frameCount));
        if (childrenRenderers != null) {
            int length = childrenRenderers.Length;
            for (int i = 0; i < length; ++i) {
                Renderer r = childrenRenderers[i];
                if (r != null) {
                    // sharedMaterials can be shared with other renderers, so the queue change
                    // reaches every object that uses the same material.
                    var mats = r.sharedMaterials;
                    if (mats != null) {
                        int matLength = mats.Length;
                        for (int j = 0; j < matLength; ++j) {
                            if (mats[j] != null) mats[j].renderQueue = m_renderQueue;
                        }
                    }
                }
            }
        }
    }

    protected override void OnFinish() {
        // Destroys whatever m_material holds, including a material given through the setter.
        DestroyObj(m_material);
        base.OnFinish();
    }

    public override void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols) {
        Vector4 v = GameUtil.Impossible_Position_UIDimensions;
        Vector4 u = Vector4.zero;//texture UV大小
        Color32 c = color;
        // Corners are added as (x, y), (x, w), (z, w), (z, y), and the UVs and colours follow that
        // order; all UVs are zero.
        verts.Add(new Vector3(v.x, v.y));
        verts.Add(new Vector3(v.x, v.w));
        verts.Add(new Vector3(v.z, v.w));
        verts.Add(new Vector3(v.z, v.y));


        ////设置UV
        uvs.Add(new Vector2(u.x, u.y));
        uvs.Add(new Vector2(u.x, u.w));
        uvs.Add(new Vector2(u.z, u.w));
        uvs.Add(new Vector2(u.z, u.y));

        ////设置颜色
        cols.Add(c);
        cols.Add(c);
        cols.Add(c);
        cols.Add(c);
        // onPostFill receives the total vertex count, including the four just added.
        if (onPostFill != null)
            onPostFill(this, verts.size, verts, uvs, cols);
    }

    void DestroyObj(UnityEngine.Object o) {
        if (o != null) {
            // Destroy is deferred and is meant for play mode, so edit mode uses DestroyImmediate.
            if (UnityEngine.Application.isPlaying) UnityEngine.Object.Destroy(o);
            else UnityEngine.Object.DestroyImmediate(o);
        }
    }

    void Print() {
        if (childrenRenderers != null) {
            int length = childrenRenderers.Length;
            for (int i = 0; i < length; ++i) {
                var mats = childrenRenderers[i].sharedMaterials;
                if (mats != null) {
                    int matLength = mats.Length;
                    for (int j = 0; j < matLength; ++j) {
                        var m = mats[j];
                        Log(string.Format("GameObj[{0}] Mat[{1}] , Level[{2}]", gameObject.name, m.name, m.renderQueue));
                    }
                }
            }
        }
        if (drawCall != null) {
            Log(string.Format("DrawCall Level [{0}] , saved Level [{1}]", drawCall.renderQueue, m_renderQueue));
        }
    }
    /// <summary>
    /// The body is empty, so every message is formatted and then discarded.
    /// </summary>
    void Log(string str) {
    }
}
