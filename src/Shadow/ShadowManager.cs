/*
 * Draws up to 100 blob shadows as one dynamic mesh of five vertices and four triangles each.
 * Callers request a shadow every frame through RequestNode, which marks a pooled ShadowNode: slot
 * 0 belongs to the local player, and slots 1 to 99 are matched by a position code or taken from
 * the first slot not requested this frame. Update then walks every slot, recomputes requested
 * dirty nodes by raycasting down onto the terrain layer, parks unrequested ones at y = -999,
 * clears each request flag and uploads the mesh. A request made after the manager's Update in a
 * frame is drawn on the next frame.
 */
using UnityEngine;

namespace Shadow {
    public class ShadowManager : MonoBehaviour {
        const int SHADOW_COUNT = 100;
        static bool hasInit = false;
        static Vector3 UN_SHOW_POS = new Vector3(0, -999, 0);
        static ShadowManager _manager;
        ShadowNode[] arrShadowNode = new ShadowNode[SHADOW_COUNT];
        Mesh mesh;
        MeshFilter meshFilter;
        Renderer meshRenderer;
        /// <summary>
        /// 顶点列表
        /// </summary>
        Vector3[] meshVerts;
        /// <summary>
        /// UV
        /// </summary>
        Vector2[] meshUVs;
        /// <summary>
        /// 三角片列表
        /// </summary>
        int[] meshIndices;

        Ray ray = new Ray();
        RaycastHit raycastHit = new RaycastHit();
        public LayerMask layerMask = -1;
        Material shadowMaterial;
        void Start() {
            var shadowManagers = (ShadowManager[])FindObjectsOfType(typeof(ShadowManager));
            if (shadowManagers.Length > 1) {
                Common.ULogFile.sharedInstance.LogWarning("只能有一个 ShadowManger. 找到：" + shadowManagers.Length);
            }
            InitMeshComponent();
            InitMeshData();
            ray.direction = Vector3.down;
            // The public layerMask is overwritten here, so whatever the inspector holds, the
            // downward raycasts hit only the terrain path layers.
            layerMask = (int)UniScene.LayerUtils.TerrainPath_Mask;
        }
        public static ShadowManager Instance() {
            // The lookup runs once, and again whenever the found manager has since been destroyed.
            if (hasInit == false || _manager == null) {
                hasInit = true;
                ShadowManager mgr = (ShadowManager)FindObjectOfType(typeof(ShadowManager));
                if (mgr == null) {
                    // With no manager in the scene, one is created and kept across scene loads;
                    // the warning in Start covers scenes that hold several.
                    GameObject go = new GameObject("[ShadowManager]");
                    _manager = go.AddComponent<ShadowManager>();
                    DontDestroyOnLoad(go);
                }
                else {
                    _manager = mgr;
                }
            }
            return _manager;
        }
        void InitMeshComponent() {
            if (shadowMaterial == null) {
                shadowMaterial = (Material)Resources.Load("Default/Shadow/FS_ShadowMaterial");
            }
            if (shadowMaterial == null) {
                Debug.LogError("Material not find: Default/Shadow/FS_ShadowMaterial");
            }
            if (meshFilter == null) {
                meshFilter = GetComponent<MeshFilter>();
            }
            if (meshFilter == null) {
                meshFilter = gameObject.AddComponent<MeshFilter>();
            }
            if (meshRenderer == null) {
                meshRenderer = gameObject.GetComponent<MeshRenderer>();
            }
            if (meshRenderer == null) {
                meshRenderer = gameObject.AddComponent<MeshRenderer>();
                // The shadow material is assigned only to a renderer added here; an existing
                // MeshRenderer keeps its own material.
                meshRenderer.material = shadowMaterial;
            }
            mesh = new Mesh();
            mesh.name = "shadow mesh";
            mesh.MarkDynamic();
            mesh.hideFlags = HideFlags.None;
            meshFilter.mesh = mesh;
        }
        void InitMeshData() {
            // Index and UV data are written only here, so the early return keeps them from being
            // rebuilt.
            if (meshVerts != null) return;
            // Each shadow owns 5 vertices (the centre, then the +x, -z, -x and +z rim points) and
            // 12 indices forming a fan of four triangles around the centre; for shadow i = 2 the
            // vertices are 10 to 14 and its indices start at 24.
            meshVerts = new Vector3[SHADOW_COUNT * 5];
            meshIndices = new int[SHADOW_COUNT * 12];
            meshUVs = new Vector2[SHADOW_COUNT * 5];
            int tmpIndex = 0;
            int tmpIndex2 = 0;
            for (int i = 0; i < SHADOW_COUNT; ++i) {
                tmpIndex = i * 12;
                tmpIndex2 = i * 5;
                meshIndices[tmpIndex] = tmpIndex2;
                meshIndices[tmpIndex + 1] = tmpIndex2 + 1;
                meshIndices[tmpIndex + 2] = tmpIndex2 + 2;

                meshIndices[tmpIndex + 3] = tmpIndex2;
                meshIndices[tmpIndex + 4] = tmpIndex2 + 2;
                meshIndices[tmpIndex + 5] = tmpIndex2 + 3;

                meshIndices[tmpIndex + 6] = tmpIndex2;
                meshIndices[tmpIndex + 7] = tmpIndex2 + 3;
                meshIndices[tmpIndex + 8] = tmpIndex2 + 4;

                meshIndices[tmpIndex + 9] = tmpIndex2;
                meshIndices[tmpIndex + 10] = tmpIndex2 + 4;
                meshIndices[tmpIndex + 11] = tmpIndex2 + 1;

                // The centre maps to the texture centre and each rim point to a texture corner, so
                // the diamond of rim points shows the whole texture turned by 45 degrees.
                meshUVs[tmpIndex2] = new Vector2(.5f, .5f);
                meshUVs[tmpIndex2 + 1] = new Vector2(1f, 1f);
                meshUVs[tmpIndex2 + 2] = new Vector2(1f, 0f);
                meshUVs[tmpIndex2 + 3] = new Vector2(0f, 0f);
                meshUVs[tmpIndex2 + 4] = new Vector2(0f, 1f);
            }

        }
        /// <summary>
        /// 请求一个点
        /// </summary>
        public void RequestNode(Vector3 pos, float radius, bool isLocalPlayer) {
            if (radius <= 0) {
                return;
            }
            ShadowNode node;
            if (isLocalPlayer == true) {
                if (arrShadowNode[0] == null) {
                    arrShadowNode[0] = new ShadowNode();
                }
                node = arrShadowNode[0];
            }
            else {
                // Example: x = 1.5, z = 2 gives 150002. GetShadowNode matches by exact float
                // equality, so an object that moves gets a new code each frame. It then takes the
                // first free slot, which may be its own previous one because Update cleared that
                // slot's request.
                float posCode = pos.x * 100000 + pos.z;
                node = GetShadowNode(posCode);
                if (node == null) {
                    node = GetUnRequestedShadowNode();
                }
                // All 99 shared slots were requested this frame, so this shadow is dropped.
                if (node == null) {
                    return;
                }
                node.posCode = posCode;
            }
            // Within one frame the largest requested radius wins, capped at 4; after Update clears
            // requested, the next request sets the radius afresh even if it is smaller.
            if (node.requested == false || node.radius < radius) {
                node.radius = (radius > 4) ? 4 : radius;
            }
            node.pos = pos;
            node.requested = true;
        }
        /// <summary>
        /// 获取指定posCode的node
        /// </summary>
        ShadowNode GetShadowNode(float posCode) {
            // Slot 0 is skipped because it is reserved for the local player.
            for (int i = 1; i < SHADOW_COUNT; ++i) {
                if (arrShadowNode[i] != null && arrShadowNode[i].posCode == posCode) {
                    return arrShadowNode[i];
                }
            }
            return null;
        }
        /// <summary>
        /// 获取一个空置或者没请求过的node
        /// </summary>
        ShadowNode GetUnRequestedShadowNode() {
            // Returns the first slot from 1 upward that is empty or not yet requested this frame,
            // creating the node lazily; null means every shared slot is taken.
            for (int i = 1; i < SHADOW_COUNT; ++i) {
                if (arrShadowNode[i] == null) {
                    arrShadowNode[i] = new ShadowNode();
                    return arrShadowNode[i];
                }
                else if (arrShadowNode[i].requested == false) {
                    return arrShadowNode[i];
                }
            }
            return null;
        }
        /// <summary>
        /// 重算点坐标
        /// </summary>
        void RecalculatePoint(ShadowNode node) {
            //用射线算出中心点
            ray.origin = node.pos;
            // The ray starts at the object's position and points down for at most 200 units; on a
            // miss the raw position is used.
            if (Physics.Raycast(ray, out raycastHit, 200, layerMask)) {
                node.arrPoint[0] = raycastHit.point;
            }
            else {
                node.arrPoint[0] = node.pos;
            }
            node.arrPoint[0].y += 0.3f;//+0.3为了避免阴影被地面遮盖
            // The rim copies the centre height, so these shadows stay flat and do not follow
            // slopes; the rim order matches the index fan built in InitMeshData.
            node.arrPoint[1] = node.arrPoint[2] = node.arrPoint[3] = node.arrPoint[4] = node.arrPoint[0];
            node.arrPoint[1].x += node.radius;
            node.arrPoint[2].z -= node.radius;

            node.arrPoint[3].x -= node.radius;
            node.arrPoint[4].z += node.radius;
            node.radius = 1;
        }
        /// <summary>
        /// 重算玩家点坐标
        /// </summary>
        void RecalculateLPPoint(ShadowNode node) {
            //用射线算出中心点
            ray.origin = node.pos;
            if (Physics.Raycast(ray, out raycastHit, 200, layerMask)) {
                node.arrPoint[0] = raycastHit.point;
            }
            else {
                node.arrPoint[0] = node.pos;
            }

            // The local player's shadow casts a separate ray for each rim point so it follows the
            // ground. pos is shifted to each sample point, and these offsets cancel out, leaving
            // pos unchanged by the end.
            node.pos.x += node.radius;
            ray.origin = node.pos;
            if (Physics.Raycast(ray, out raycastHit, 200, layerMask)) {
                node.arrPoint[1] = raycastHit.point;
            }
            else {
                node.arrPoint[1] = node.pos;
            }

            node.pos.x -= node.radius;
            node.pos.z -= node.radius;
            ray.origin = node.pos;
            if (Physics.Raycast(ray, out raycastHit, 200, layerMask)) {
                node.arrPoint[2] = raycastHit.point;
            }
            else {
                node.arrPoint[2] = node.pos;
            }

            node.pos.z += node.radius;
            node.pos.x -= node.radius;
            ray.origin = node.pos;
            if (Physics.Raycast(ray, out raycastHit, 200, layerMask)) {
                node.arrPoint[3] = raycastHit.point;
            }
            else {
                node.arrPoint[3] = node.pos;
            }

            node.pos.x += node.radius;
            node.pos.z += node.radius;
            ray.origin = node.pos;
            if (Physics.Raycast(ray, out raycastHit, 200, layerMask)) {
                node.arrPoint[4] = raycastHit.point;
            }
            else {
                node.arrPoint[4] = node.pos;
            }

            node.pos.z -= node.radius;
            node.arrPoint[0].y += 0.3f;//+0.3为了避免阴影被地面遮盖
            node.arrPoint[1].y += 0.3f;
            node.arrPoint[2].y += 0.3f;
            node.arrPoint[3].y += 0.3f;
            node.arrPoint[4].y += 0.3f;
            node.radius = 1;
        }
        void Update() {
            int tmpIndex = 0;
            for (int mgr = 0; mgr < SHADOW_COUNT; ++mgr) {
                ShadowNode node = arrShadowNode[mgr];
                tmpIndex = mgr * 5;
                if (node == null || node.requested == false) {
                    for (int i = 0; i < 5; ++i) {
                        meshVerts[tmpIndex + i] = UN_SHOW_POS;
                    }
                }
                else {
                    // Clearing requested here makes a shadow disappear on the first frame its
                    // owner stops calling RequestNode.
                    node.requested = false;
                    if (node.dirty == true) {
                        // Slot 0 is the local player's and gets the five-ray version.
                        if (mgr == 0) {
                            RecalculateLPPoint(node);
                        }
                        else {
                            RecalculatePoint(node);
                        }
                    }
                    for (int i = 0; i < 5; ++i) {
                        meshVerts[tmpIndex + i] = node.arrPoint[i];
                    }
                }
            }
            // Vertices are assigned before triangles so the indices refer to existing vertices;
            // bounds are recalculated because the points move from frame to frame.
            mesh.Clear(true);
            mesh.vertices = meshVerts;
            mesh.uv = meshUVs;
            mesh.triangles = meshIndices;
            mesh.RecalculateBounds();
        }
    }
}
