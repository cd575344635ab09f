/*
 * Keeps local JPEG copies of role head pictures in step with the server and uploads the local
 * player's own picture. Picture requests queue role ids with the cached file's MD5 and go out
 * together when a timer fires; the server's reply fills a download queue that is served one role
 * at a time, chunks are appended until the last one, and then a full JPEG and a 64x64 small copy
 * are saved and onPicDownload fires. An upload starts with a begin request, and its acks either
 * send all chunks or, when complete, send the new face. Handlers are registered only by
 * Initialize, and Uninitialize clears the shared dictionary, queues and timer.
 */
#region U3D
using UnityEngine;
#endregion

#region Sys
using System.IO;
using System.Security.Cryptography;
using System.Collections.Generic;
#endregion

#region PI
using Network;
using Network.Messages;
using Messages = Network.Messages;
#endregion

namespace Friends
{
    public class RoleHeadPicManager : Singleton<RoleHeadPicManager>
    {
        /// <summary>
        /// Raised with a role id after its picture was saved, after a cleared face removed its
        /// files, or after a report ack deleted its files; listeners can then reload through
        /// GetRoleHeadPic.
        /// </summary>
        public delegate void OnPicDownload (ulong id);
        public OnPicDownload onPicDownload;
        /// <summary>
        /// Makes Initialize and Uninitialize idempotent, so repeated calls neither register
        /// handlers twice nor dispose twice.
        /// </summary>
        bool m_isInit = false;
        NetMessageReg m_msgReg;

        /// <summary>
        /// Per-role state keyed by role id. Incoming data chunks find their entry by MD5, not by
        /// id, so if two entries hold equal MD5 lists, the one the enumeration reaches first gets
        /// the data.
        /// </summary>
        Dictionary<ulong, RoleHeadPicInfo> dictRolePicInfo = new Dictionary<ulong, RoleHeadPicInfo>();
        #region interface
        public override void Initialize()
        {
            if (m_isInit == false)
            {
                m_isInit = true;
                RegistMsg();
            }
        }

        public override void Uninitialize()
        {
            if (m_isInit == true)
            {
                m_isInit = false;
                UnRegistMsg();
                dictRolePicInfo.Clear();
                TimerUtil.RemoveTimeOut(timerId);
                // Resetting to 0 lets the next ReqRoleHeadPic start a fresh batch timer.
                timerId = 0;
                isDownloading = false;
                listWaitReq.Clear();
                listWaitDownloadReq.Clear();
            }
        }

        void RegistMsg()
        {
            // Each Bind routes one message type to the OnNetMessage overload picked by its type
            // parameter; disposing m_msgReg in UnRegistMsg removes all of them.
            m_msgReg = new NetMessageReg(new KeyValuePair<Network.Messages.MessageType, NetMessageHandler>[]
                {
                    NetMessageReg.Bind<GS2U_IdentityPicUpload_Ack>(OnNetMessage),
                    NetMessageReg.Bind<GS2U_IdentityPicDownloadData_Ack>(OnNetMessage),
                    NetMessageReg.Bind<GS2U_IdentityPicDownloadData_Sync>(OnNetMessage),
                    NetMessageReg.Bind<GS2U_IdentityPicDownloadError_Ack>(OnNetMessage),
                    NetMessageReg.Bind<U2GS2U_RequestRoleHeadPic>(OnNetMessage),
                    NetMessageReg.Bind<U2GS2U_IdentityEditFace>(OnNetMessage),

                    NetMessageReg.Bind<GS2U_Report_Ack>(OnNetMessage),
                });
        }

        void UnRegistMsg()
        {
            if (m_msgReg != null)
            {
                m_msgReg.Dispose();
            }
            m_msgReg = null;
        }


        /// <summary>
        /// Holds the encoded image between the begin request and the upload ack. The ack handler
        /// sends it in chunks and then sets it to null, so a second ack without a new upload sends
        /// nothing.
        /// </summary>
        byte[] waitUploadHeadPicData = null;
        /// <summary>
        /// Reads the whole file into memory and computes the MD5 with MD5Utils from the same path.
        /// The size comes from the bytes read; opType and pos are fixed at true and 0, as in
        /// CutScreenAndUploadAsHeadPic.
        /// </summary>
        public void UploadHeadPic(string path)
        {
            waitUploadHeadPicData = null;
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                waitUploadHeadPicData = new byte[fs.Length];
                fs.Read(waitUploadHeadPicData, 0, waitUploadHeadPicData.Length);
            }
           
            List<byte> gList = MD5Utils.GetMD5Bytes(path);
            {
                U2GS_IdentityPicUploadBegin_Request req = new U2GS_IdentityPicUploadBegin_Request();
                req.m_md5 = gList;
                req.m_size = (uint)waitUploadHeadPicData.Length;
                req.m_opType = true;
                req.m_pos = 0;
                Networker.Instance.SendMessage(req);
            }
        }

        /// <summary>
        /// Set while one download runs. SendDownloadReq returns early while it holds, which
        /// serializes downloads; the last chunk, the error ack and the face edit message clear it.
        /// </summary>
        bool isDownloading = false;
        /// <summary>
        /// 0 means no batch timer. ReqRoleHeadPic also restarts the timer when the id is set but
        /// TimerUtil no longer has it.
        /// </summary>
        int timerId = 0;

        /// <summary>
        /// Returns a new texture from the cached file, or null when no file exists; by default it
        /// also queues a request, so a newer picture can arrive later through onPicDownload. A
        /// small file wider than 64 px is rescaled to 64x64 and rewritten at JPEG quality 50, so
        /// later calls load it directly.
        /// </summary>
        public Texture2D GetRoleHeadPic (ulong roleId, bool isSmall = true, bool needReq = true)
        {
            if (needReq)
            {
                ReqRoleHeadPic(roleId);
            }
            string filePath = GetHeadPicFilePath(roleId, isSmall);
            if (File.Exists(filePath))
            {
                // The 1x1 size is only a start; LoadImage resizes the texture to the decoded
                // image.
                Texture2D texture = new Texture2D(1, 1, TextureFormat.RGB24, false);
			    texture.filterMode = FilterMode.Bilinear;
                using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    byte[] data = new byte[fs.Length];
                    fs.Read(data, 0, data.Length);
                    texture.LoadImage(data);
                }
                if (isSmall && texture != null && texture.width > 64)
                {
                    File.Delete(filePath);
                    Texture2D loadedTexture = texture;
                    texture = ScaleTexture(texture, 64, 64);
                    // ScaleTexture returns a new texture, so the full-size one is destroyed here
                    // and only the scaled one is returned.
                    UnityEngine.Object.Destroy(loadedTexture);
                    SaveHeadPicFile(filePath, texture.EncodeToJPG(50));
                }
                return texture;
            }
            return null;
        }

        /// <summary>
        /// Copies a 256x256 block of the current screen starting at 10% of its width and height; on
        /// a 1920x1080 screen the block starts at (192,108). The block is encoded at JPEG quality
        /// 100, hashed with MD5 over the encoded bytes, and sent with the same begin request as
        /// UploadHeadPic.
        /// </summary>
        public void CutScreenAndUploadAsHeadPic ()
        {
            waitUploadHeadPicData = null;
            Texture2D curTexture = new Texture2D(256, 256, TextureFormat.RGB24, false);
		    curTexture.ReadPixels(new Rect(
                                         ScreenTool.width * 0.1f, 
                                         ScreenTool.height * 0.1f,
                                         curTexture.width, 
                                         curTexture.height), 0, 0);
		    curTexture.Apply();
            waitUploadHeadPicData = curTexture.EncodeToJPG(100);
            System.Security.Cryptography.MD5 md5 = new MD5CryptoServiceProvider();
            byte[] md5Data = md5.ComputeHash(waitUploadHeadPicData);
            U2GS_IdentityPicUploadBegin_Request req = new U2GS_IdentityPicUploadBegin_Request();
            req.m_md5 = new List<byte>(md5Data);
            req.m_size = (uint)waitUploadHeadPicData.Length;
            req.m_opType = true;
            req.m_pos = 0;
            Networker.Instance.SendMessage(req);
        }

        #endregion

        #region logic


        #region Request RoleHeadPic
        /// <summary>
        /// Requests waiting for the next batch message; a role already present is not added again.
        /// </summary>
        List<RoleHeadPic> listWaitReq = new List<RoleHeadPic>();
        /// <summary>
        /// The first time a role is seen, its MD5 comes from the cached full-size file; later
        /// requests reuse the stored md5, which SetMD5 keeps current. Calls made before the timer
        /// fires share one message. For example, requests for roles 5, 6 and 5 produce two entries.
        /// </summary>
        void ReqRoleHeadPic (ulong roleId)
        {
            for (int i = 0; i < listWaitReq.Count; i++)
            {
                if (listWaitReq[i].m_roleID == roleId)
                {
                    return;
                }
            }
            RoleHeadPicInfo info;
            if (!dictRolePicInfo.ContainsKey(roleId))
            {
                info = new RoleHeadPicInfo();
                info.roleId = roleId;
                dictRolePicInfo.Add(info.roleId, info);
                string filePath = GetHeadPicFilePath(info.roleId);
                info.md5 = MD5Utils.GetMD5Bytes(filePath);
            }
            else
            {
                info = dictRolePicInfo[roleId];
            }
            RoleHeadPic reqInfo = new RoleHeadPic();
            reqInfo.m_roleID = info.roleId;
            reqInfo.m_md5 = info.md5;
            listWaitReq.Add(reqInfo);
            if (timerId == 0 || ((timerId > 0) && (!TimerUtil.HasTimer(timerId))))
            {
                timerId = TimerUtil.SetTimeOut(2, SendReqRoleHeadPic);
            }
        }

        /// <summary>
        /// Timer callback; an empty list sends nothing.
        /// </summary>
        void SendReqRoleHeadPic ()
        {
            if (listWaitReq.Count == 0)
            {
                return;
            }
            U2GS2U_RequestRoleHeadPic req = new U2GS2U_RequestRoleHeadPic();
            req.m_heads = listWaitReq;
            Networker.Instance.SendMessage(req);
            listWaitReq.Clear();
        }

        #endregion

        #region Net Event
        /// <summary>
        /// Linear search; an empty array gives false.
        /// </summary>
        bool IsInArray (ulong roleId, ulong[] arr)
        {
            for (int i = 0; i < arr.Length; i++)
            {
                if (arr[i] == roleId)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// If the upload is not complete, the buffer is split into chunks of picEveryMaxLength
        /// bytes, all sent in one loop, each with the ack's MD5, the chunk count and its index. For
        /// example, 10000 bytes with a max of 4096 gives packNum 3 and chunks of 4096, 4096 and
        /// 1808. If it is complete, the MD5 is sent as the new face and the local role's picture is
        /// requested again.
        /// </summary>
        void OnNetMessage(GS2U_IdentityPicUpload_Ack msg)
        {
            if (msg == null)
            {
                return;
            }
            if (msg.m_isComplete)
            {
                waitUploadHeadPicData = null;
                U2GS2U_IdentityEditFace req = new U2GS2U_IdentityEditFace();
                req.m_idi_face = msg.m_md5;
                Networker.Instance.SendMessage(req);
                if (PelnoTra.LPersistentData.props != null)
                {
                    ReqRoleHeadPic(PelnoTra.LPersistentData.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID));
                }
            }
            else
            {
                if (waitUploadHeadPicData != null)
                {
                    int packNum = (int) System.Math.Ceiling((double)waitUploadHeadPicData.Length / (double)PersonalityPanelLogic.picEveryMaxLength);
                    int index = 0;
                    for (int i = 0; i < packNum; i++)
                    {
                        int arrLength = waitUploadHeadPicData.Length - index <= PersonalityPanelLogic.picEveryMaxLength ? waitUploadHeadPicData.Length - index : PersonalityPanelLogic.picEveryMaxLength;
                        if (arrLength <= 0)
                        {
                            break;
                        }
                        U2GS_IdentityPicUploadData_Request req = new U2GS_IdentityPicUploadData_Request();
                        byte[] tempArr = new byte[arrLength];
                        System.Array.Copy(waitUploadHeadPicData, index, tempArr, 0, arrLength);
                        req.m_data = new List<byte>(tempArr);
                        req.m_md5 = msg.m_md5;
                        req.m_count = (byte) packNum;
                        req.m_index = (byte) i;
                        Networker.Instance.SendMessage(req);
                        index += PersonalityPanelLogic.picEveryMaxLength;
                    }
                    waitUploadHeadPicData = null;
                }
            }
        }

        /// <summary>
        /// Reply to a batched request. Each entry's MD5 overwrites the stored one, its role id is
        /// queued once, and a download is tried; while isDownloading holds, these calls return
        /// without starting one.
        /// </summary>
        void OnNetMessage(U2GS2U_RequestRoleHeadPic msg)
        {
            if (msg.m_heads == null || msg.m_heads.Count == 0)
            {
                return;
            }
            for (int i = 0; i < msg.m_heads.Count; i++)
            {
                RoleHeadPic roleHeadPic = msg.m_heads[i];
                RoleHeadPicInfo info;
                if (dictRolePicInfo.ContainsKey(roleHeadPic.m_roleID))
                {
                    info = dictRolePicInfo[roleHeadPic.m_roleID];
                }
                else
                {
                    info = new RoleHeadPicInfo();
                    info.roleId = roleHeadPic.m_roleID;
                    dictRolePicInfo.Add(roleHeadPic.m_roleID, info);
                }
                SetMD5(info, roleHeadPic.m_md5);
                if (!listWaitDownloadReq.Contains(roleHeadPic.m_roleID))
                {
                    listWaitDownloadReq.Add(roleHeadPic.m_roleID);
                }
                
                SendDownloadReq();
            }
        }
        
        /// <summary>
        /// Applies to the local role. A null face removes the entry and both cached files; any
        /// other face queues a new picture request. isDownloading is cleared either way, but
        /// listeners are told only if the role already had an entry.
        /// </summary>
        void OnNetMessage(U2GS2U_IdentityEditFace msg)
        {
            isDownloading = false;
            ulong roleId = PelnoTra.LPersistentData.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID);
            if (dictRolePicInfo.ContainsKey(roleId))
            {
                if (msg.m_idi_face == null)
                {
                    dictRolePicInfo.Remove(roleId);
                    string filePath = GetHeadPicFilePath(roleId, true);
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                    filePath = GetHeadPicFilePath(roleId, false);
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                }
                else
                {
                    if (PelnoTra.LPersistentData.props != null)
                    {
                        ReqRoleHeadPic(PelnoTra.LPersistentData.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID));
                    }
                }
                if (onPicDownload != null)
                {
                    onPicDownload(roleId);
                }
            }
        }
        
        /// <summary>
        /// Empties the target role's MD5, so its next request sends an empty MD5, deletes both
        /// cached files and notifies listeners; the entry itself stays.
        /// </summary>
        void OnNetMessage(GS2U_Report_Ack msg)
        {
            if (dictRolePicInfo.ContainsKey(msg.m_tarRoleID))
            {
                RoleHeadPicInfo info = dictRolePicInfo[msg.m_tarRoleID];
                SetMD5(info, null);
                string filePath = GetHeadPicFilePath(msg.m_tarRoleID, true);
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
                filePath = GetHeadPicFilePath(msg.m_tarRoleID, false);
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
                if (onPicDownload != null)
                {
                    onPicDownload(info.roleId);
                }
            }
        }

        /// <summary>
        /// FIFO queue of role ids waiting to download; the reply handler keeps ids unique.
        /// </summary>
        List<ulong> listWaitDownloadReq = new List<ulong>();
        /// <summary>
        /// Takes ids from the front until one can start, then returns. A role is dropped from the
        /// queue without a download if it has no entry, was started within the last 3 seconds of
        /// Time.time, or is still mid-download. For example, lastReqTime 10.0 and Time.time 12.5
        /// gives 2.5, so that role is skipped. Setting totalCount 1 and currDownloadIndex -1 keeps
        /// IsDownloading true until the first chunk reports the real count.
        /// </summary>
        void SendDownloadReq ()
        {
            if (isDownloading)
            {
                return;
            }
            if (listWaitDownloadReq.Count > 0)
            {
                ulong roleId = listWaitDownloadReq[0];
                listWaitDownloadReq.RemoveAt(0);
                if (dictRolePicInfo.ContainsKey(roleId))
                {
                    RoleHeadPicInfo info = dictRolePicInfo[roleId];
                    if (Time.time - info.lastReqTime > 3 && !info.IsDownloading)
                    {
                        info.lastReqTime = Time.time;
                        info.totalCount = 1;
                        info.currDownloadIndex = -1;
                        isDownloading = true;
                        U2GS_IdentityPicDownloadBegin_Request req = new U2GS_IdentityPicDownloadBegin_Request();
                        req.m_md5 = info.md5;
                        req.m_id = info.roleId;
                        Networker.Instance.SendMessage(req);
                        return;
                    }
                }
                SendDownloadReq();
            }
        }

        /// <summary>
        /// The chunk is matched by the MD5 sent in the begin request and appended in arrival order;
        /// m_index does not reorder data. On the last index, the bytes are saved as the full JPEG,
        /// then decoded and scaled, and saved as the small JPEG at quality 50. Both textures are
        /// destroyed, listeners are notified and the next queued role starts. Any other index sends
        /// a continue request, so this path pulls one chunk per round trip.
        /// </summary>
        void OnNetMessage(GS2U_IdentityPicDownloadData_Ack msg)
        {
            if (msg == null || msg.m_data == null)
            {
                return;
            }
            RoleHeadPicInfo info = GetRoleHeadPicInfo(msg.m_md5);
            if (info == null)
            {
                return;
            }
            if (info.picData == null)
            {
                info.picData = new List<byte>();
            }
            info.picData.AddRange(msg.m_data);
            info.currDownloadIndex = msg.m_index;
            info.totalCount = msg.m_count;

            if (msg.m_index == msg.m_count - 1)
            {
                isDownloading = false;
                SetMD5(info, msg.m_md5);
                string filePath = GetHeadPicFilePath(info.roleId, false);
                byte[] headPicData = info.picData.ToArray();
                info.picData.Clear();
                SaveHeadPicFile(filePath, headPicData);

                Texture2D texture = new Texture2D(1, 1, TextureFormat.RGB24, false);
                texture.LoadImage(headPicData);
                Texture2D sourceTexture = texture;
                texture = ScaleTexture(texture, 64, 64);
                UnityEngine.Object.Destroy(sourceTexture);
                filePath = GetHeadPicFilePath(info.roleId, true);
                SaveHeadPicFile(filePath, texture.EncodeToJPG(50));
                UnityEngine.Object.Destroy(texture);
                if (onPicDownload != null)
                {
                    onPicDownload(info.roleId);
                }
                SendDownloadReq();
            }
            else
            {
                U2GS_IdentityPicDownloadContinue_Request req = new U2GS_IdentityPicDownloadContinue_Request();
                req.m_md5 = msg.m_md5;
                Networker.Instance.SendMessage(req);
            }
        }

        /// <summary>
        /// Same assembly and completion as the Ack handler, but sends no continue request for
        /// chunks before the last.
        /// </summary>
        void OnNetMessage(GS2U_IdentityPicDownloadData_Sync msg)
        {
            if (msg == null || msg.m_data == null)
            {
                return;
            }
            RoleHeadPicInfo info = GetRoleHeadPicInfo(msg.m_md5);
            if (info == null)
            {
                return;
            }
            if (info.picData == null)
            {
                info.picData = new List<byte>();
            }
            info.picData.AddRange(msg.m_data);
            info.currDownloadIndex = msg.m_index;
            info.totalCount = msg.m_count;
            if (msg.m_index == msg.m_count - 1)
            {
                isDownloading = false;
                SetMD5(info, msg.m_md5);
                string filePath = GetHeadPicFilePath(info.roleId, false);
                byte[] headPicData = info.picData.ToArray();
                info.picData.Clear();
                SaveHeadPicFile(filePath, headPicData);

                Texture2D texture = new Texture2D(1, 1, TextureFormat.RGB24, false);
                texture.LoadImage(headPicData);
                Texture2D sourceTexture = texture;
                texture = ScaleTexture(texture, 64, 64);
                UnityEngine.Object.Destroy(sourceTexture);
                filePath = GetHeadPicFilePath(info.roleId, true);
                SaveHeadPicFile(filePath, texture.EncodeToJPG(50));
                UnityEngine.Object.Destroy(texture);
                if (onPicDownload != null)
                {
                    onPicDownload(info.roleId);
                }
                SendDownloadReq();
            }
        }

        /// <summary>
        /// Samples the source bilinearly at j/width and i/height, so a 64-wide target reads u from
        /// 0 up to 63/64. Returns a new texture in the source's format and leaves the source alone.
        /// </summary>
        Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight)
        {
            Texture2D result = new Texture2D(targetWidth, targetHeight, source.format, false);
            for (int i = 0; i < result.height; ++i)
            {
                for (int j = 0; j < result.width; ++j)
                {
                    Color newColor = source.GetPixelBilinear((float)j / result.width, (float)i / result.height);
                    result.SetPixel(j, i, newColor);
                }
            }
            result.Apply();
            return result;
        }

        /// <summary>
        /// Any entry whose IsDownloading is true gets totalCount 0 and an empty buffer, so a later
        /// download starts clean. The next queued role is then tried; the failed role is not
        /// requeued.
        /// </summary>
        void OnNetMessage(GS2U_IdentityPicDownloadError_Ack msg)
        {
            isDownloading = false;
            foreach (RoleHeadPicInfo info in dictRolePicInfo.Values)
            {
                if (info.IsDownloading)
                {
                    info.totalCount = 0;
                    if (info.picData != null)
                    {
                        info.picData.Clear();
                    }
                }
            }
            SendDownloadReq();
        }

        void SaveHeadPicFile(string path, byte[] bt)
        {
            if (bt.Length == 0) //图片没有时  不需要导入了  
            {
                return;
            }
            // The directory is the part before the last '/', which GetHeadPicFilePath guarantees
            // by turning backslashes into slashes.
            string dirPath = path.Substring(0, path.LastIndexOf('/'));
            if (!Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }
            // File.Create replaces any existing file at the path.
            using (FileStream fs = File.Create(path))
            {
                fs.Write(bt, 0, bt.Length);
                fs.Flush();
                fs.Close();
            }
        }

        /// <summary>
        /// Copies the bytes into the entry's own list instead of keeping the caller's list; null
        /// leaves an empty list.
        /// </summary>
        void SetMD5(RoleHeadPicInfo info, List<byte> md5)
        {
            if (info.md5 == null)
            {
                info.md5 = new List<byte>();
            }
            info.md5.Clear();
            if (md5 != null)
            {
                for (int i = 0; i < md5.Count; i++)
                {
                    info.md5.Add(md5[i]);
                }
            }
        }
        #endregion

        #region Tools

        /// <summary>
        /// Null on either side counts as different, so an entry with a null md5 never matches; two
        /// empty lists count as equal.
        /// </summary>
        bool IsSameListData (List<byte> listA, List<byte> listB)
        {
            if (listA == null  || listB == null || listA.Count != listB.Count)
            {
                return false;
            }
            for (int i = 0; i < listA.Count; i++)
            {
                if (listA[i] != listB[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Linear scan over all entries; null gives null.
        /// </summary>
        RoleHeadPicInfo GetRoleHeadPicInfo (List<byte> md5)
        {
            if (md5 == null)
            {
                return null;
            }
            foreach (RoleHeadPicInfo info in dictRolePicInfo.Values)
            {
                if(IsSameListData(info.md5, md5))
                {
                    return info;
                }
            }
            return null;
        }

        /// <summary>
        /// Role 42 maps to persistentDataPath/RoleHeadPic/42.jpg, or 42_small.jpg when isSmall is
        /// true.
        /// </summary>
        string GetHeadPicFilePath (ulong roleId, bool isSmall = false)
        {
            string path = Application.persistentDataPath + "/RoleHeadPic/" + roleId;
            path = path.Replace('\\', '/');
            path += isSmall ? "_small.jpg" : ".jpg";
            return path;
        }
        #endregion

        #region DATA

        /// <summary>
        /// Download state for one role: md5 identifies its current picture and picData collects
        /// chunks until the last one arrives.
        /// </summary>
        internal class RoleHeadPicInfo
        {
            public ulong roleId;
            public float lastReqTime;
            public int currDownloadIndex;
            public int totalCount;

            public List<byte> md5;
            public List<byte> picData;

            /// <summary>
            /// With totalCount 3, index 1 is still downloading and index 2 is not; totalCount 0 is
            /// never downloading.
            /// </summary>
            public bool IsDownloading
            {
                get
                {
                    return totalCount > 0 && currDownloadIndex < totalCount - 1;
                }
            }

            /// <summary>
            /// True only when the last chunk index has been reached for a positive totalCount.
            /// </summary>
            public bool IsDownloadOk
            {
                get
                {
                    return totalCount > 0 && currDownloadIndex == totalCount - 1;
                }
            }
        }
        #endregion
        #endregion
    }
}
