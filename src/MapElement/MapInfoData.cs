/*
 * Writes and reads the binary map-info file for a scene, and loads the scene's XML object tree
 * together with its waypoint data. SaveScene collects marker components under a root object and
 * first writes a placeholder MapHeader. It then appends one section per marker kind, recording
 * each section's count, start offset and byte length, and finally rewinds to rewrite the header
 * with the real values. LoadSceneMsg and LoadSceneMsg_ForWorldMap open such a file, read its
 * MapHeader and pass it to MapBody, which seeks to each section and turns every record into a data
 * object through FillData. The name constants below are shared by the save and load paths.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using Common;
using Network.Messages;
using System.Runtime.InteropServices;

namespace MapElement
{
    /// <summary>
    /// Holds no state besides the public static name strings below, which every path builder reads
    /// at call time.
    /// </summary>
    public static class MapInfoData
    {
        #region _SceneUtils_Load
        /// <summary>
        /// Suffix placed between the level name and the extension; FileExtName and XmlExtName are
        /// built from it once, at static initialization.
        /// </summary>
        public static string FileSuffixName = "_MapInfo";
        /// <summary>
        /// Computed once at static initialization, so reassigning FileSuffixName later does not
        /// change it. For level Forest the binary file is Forest_MapInfo.bytes.
        /// </summary>
        public static string FileExtName = FileSuffixName + ".bytes";
        /// <summary>
        /// Tail of the XML object tree read by LoadScene(sceneName, suffix); Forest gives
        /// Forest_MapInfo.xml.
        /// </summary>
        public static string XmlExtName = FileSuffixName + ".xml";
        public static string MapInfoFolderName = "MapInfo";
        /// <summary>
        /// Appended straight to the relative scene path, not built from FileSuffixName, so Forest
        /// gives Forest_wayPoint.bytes.
        /// </summary>
        public static string WayPointByteName = "_wayPoint.bytes";

        /// <summary>
        /// Header at the very start of the map-info file. It holds a four-byte tag, the format
        /// version, the header and file sizes, then twelve triples, one per section: record count,
        /// absolute start offset and byte length. The file stores these values only by position, so
        /// Save and Read must keep the same field order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public class MapHeader
        {
            /// <summary>
            /// Read rejects any file whose stored version differs from this value, and Save writes
            /// this constant rather than the instance field version.
            /// </summary>
            public const int Version = 1;

            /// <summary>
            /// Magic bytes expected at offset 0 and compared byte by byte in Read.
            /// </summary>
            public static byte[] Tag = new byte[] { (byte)'S', (byte)'C', (byte)'E', (byte)'N' };
            /// <summary>
            /// Filled only by Read with the bytes found in the file; Save writes the static Tag
            /// instead.
            /// </summary>
            public byte[] tag = new byte[4];
            public int version = Version;

            /// <summary>
            /// Set by SaveScene to the stream position right after the first header write, which is
            /// also where the trigger section starts.
            /// </summary>
            public int headerSize;
            /// <summary>
            /// Total file length including the trailing EOF marker, known only after every section
            /// is written.
            /// </summary>
            public int fileSize;

            public int numTrigger;
            /// <summary>
            /// Offsets default to -1 and counts to 0 for sections that were never filled.
            /// MapBody.Read seeks only when a count is above zero, so -1 is never used as a
            /// position.
            /// </summary>
            public int triggerDataOffset = -1;
            public int triggerDataLength;

            public int numNpcStub;
            public int npcDataOffset = -1;
            public int npcDataLength;

            public int numMonsterStub;
            public int monsterDataOffset = -1;
            public int monsterDataLength;   

            public int numSpawnPoint;
            public int spawnPointDataOffset = -1;
            public int spawnPointDataLength;

            public int numWaypoint;
            public int wayPointDataOffset = -1;
            public int wayPointDataLength;

            public int numCollectionStub;
            public int collectionDataOffset = -1;
            public int collectionLength;

            public int numUseableObjStub;
            public int useableObjDataOffset = -1;
            public int useableObjLength;

            /// <summary>
            /// The five reserved triples are written and read so the layout stays fixed. SaveScene
            /// never fills them, so files carry count 0, offset -1 and length 0 here, and MapBody
            /// reads no data for them.
            /// </summary>
            public int numReservedObj_1;
            public int reservedObjDataOffset_1 = -1;
            public int reservedObjDataLength_1;

            public int numReservedObj_2;
            public int reservedObjDataOffset_2 = -1;
            public int reservedObjDataLength_2;

            public int numReservedObj_3;
            public int reservedObjDataOffset_3 = -1;
            public int reservedObjDataLength_3;

            public int numReservedObj_4;
            public int reservedObjDataOffset_4 = -1;
            public int reservedObjDataLength_4;

            public int numReservedObj_5;
            public int reservedObjDataOffset_5 = -1;
            public int reservedObjDataLength_5;

            /// <summary>
            /// SaveScene calls this twice at offset 0, first with placeholders and then with the
            /// real values. The second write must take exactly as many bytes as the first, or it
            /// would run into the start of the trigger section.
            /// </summary>
            public void Save(System.IO.BinaryWriter w)
            {
                MessageSerializer.Write_BytesFixSize(w, Tag, ushort.MaxValue);
                MessageSerializer.Write_Int32(w, Version);
                MessageSerializer.Write_Int32(w, headerSize);
                MessageSerializer.Write_Int32(w, fileSize);

                MessageSerializer.Write_Int32(w, numTrigger);
                MessageSerializer.Write_Int32(w, triggerDataOffset);
                MessageSerializer.Write_Int32(w, triggerDataLength);

                MessageSerializer.Write_Int32(w, numNpcStub);
                MessageSerializer.Write_Int32(w, npcDataOffset);
                MessageSerializer.Write_Int32(w, npcDataLength);

                MessageSerializer.Write_Int32(w, numMonsterStub);
                MessageSerializer.Write_Int32(w, monsterDataOffset);
                MessageSerializer.Write_Int32(w, monsterDataLength);

                MessageSerializer.Write_Int32(w, numSpawnPoint);
                MessageSerializer.Write_Int32(w, spawnPointDataOffset);
                MessageSerializer.Write_Int32(w, spawnPointDataLength);

                MessageSerializer.Write_Int32(w, numWaypoint);
                MessageSerializer.Write_Int32(w, wayPointDataOffset);
                MessageSerializer.Write_Int32(w, wayPointDataLength);
                
                MessageSerializer.Write_Int32(w, numCollectionStub);
                MessageSerializer.Write_Int32(w, collectionDataOffset);
                MessageSerializer.Write_Int32(w, collectionLength);

                MessageSerializer.Write_Int32(w, numUseableObjStub);
                MessageSerializer.Write_Int32(w, useableObjDataOffset);
                MessageSerializer.Write_Int32(w, useableObjLength);

                MessageSerializer.Write_Int32(w, numReservedObj_1);
                MessageSerializer.Write_Int32(w, reservedObjDataOffset_1);
                MessageSerializer.Write_Int32(w, reservedObjDataLength_1);

                MessageSerializer.Write_Int32(w, numReservedObj_2);
                MessageSerializer.Write_Int32(w, reservedObjDataOffset_2);
                MessageSerializer.Write_Int32(w, reservedObjDataLength_2);

                MessageSerializer.Write_Int32(w, numReservedObj_3);
                MessageSerializer.Write_Int32(w, reservedObjDataOffset_3);
                MessageSerializer.Write_Int32(w, reservedObjDataLength_3);

                MessageSerializer.Write_Int32(w, numReservedObj_4);
                MessageSerializer.Write_Int32(w, reservedObjDataOffset_4);
                MessageSerializer.Write_Int32(w, reservedObjDataLength_4);

                MessageSerializer.Write_Int32(w, numReservedObj_5);
                MessageSerializer.Write_Int32(w, reservedObjDataOffset_5);
                MessageSerializer.Write_Int32(w, reservedObjDataLength_5);
            }

            /// <summary>
            /// Returns false as soon as the tag or the version does not match, leaving every later
            /// field at its default (counts 0, offsets -1). A true result means each field was read
            /// in the order Save writes them.
            /// </summary>
            public bool Read(System.IO.BinaryReader r)
            {
                tag = MessageSerializer.Read_BytesFixSize(r, (ushort)Tag.Length);
                // SequenceEqual also fails when the returned array's length differs from Tag's.
                if (!tag.SequenceEqual<byte>(Tag))
                    return false;
                version = MessageSerializer.Read_Int32(r);
                if (version != Version)
                    return false;
                headerSize = MessageSerializer.Read_Int32(r);
                fileSize = MessageSerializer.Read_Int32(r);

                numTrigger = MessageSerializer.Read_Int32(r);
                triggerDataOffset = MessageSerializer.Read_Int32(r);
                triggerDataLength = MessageSerializer.Read_Int32(r);

                numNpcStub = MessageSerializer.Read_Int32(r);
                npcDataOffset = MessageSerializer.Read_Int32(r);
                npcDataLength = MessageSerializer.Read_Int32(r);

                numMonsterStub = MessageSerializer.Read_Int32(r);
                monsterDataOffset = MessageSerializer.Read_Int32(r);
                monsterDataLength = MessageSerializer.Read_Int32(r);

                numSpawnPoint = MessageSerializer.Read_Int32(r);
                spawnPointDataOffset = MessageSerializer.Read_Int32(r);
                spawnPointDataLength = MessageSerializer.Read_Int32(r);

                numWaypoint = MessageSerializer.Read_Int32(r);
                wayPointDataOffset = MessageSerializer.Read_Int32(r);
                wayPointDataLength = MessageSerializer.Read_Int32(r);

                numCollectionStub = MessageSerializer.Read_Int32(r);
                collectionDataOffset = MessageSerializer.Read_Int32(r);
                collectionLength = MessageSerializer.Read_Int32(r);

                numUseableObjStub = MessageSerializer.Read_Int32(r);
                useableObjDataOffset = MessageSerializer.Read_Int32(r);
                useableObjLength = MessageSerializer.Read_Int32(r);

                numReservedObj_1 = MessageSerializer.Read_Int32(r);
                reservedObjDataOffset_1 = MessageSerializer.Read_Int32(r);
                reservedObjDataLength_1 = MessageSerializer.Read_Int32(r);

                numReservedObj_2 = MessageSerializer.Read_Int32(r);
                reservedObjDataOffset_2 = MessageSerializer.Read_Int32(r);
                reservedObjDataLength_2 = MessageSerializer.Read_Int32(r);

                numReservedObj_3 = MessageSerializer.Read_Int32(r);
                reservedObjDataOffset_3 = MessageSerializer.Read_Int32(r);
                reservedObjDataLength_3 = MessageSerializer.Read_Int32(r);

                numReservedObj_4 = MessageSerializer.Read_Int32(r);
                reservedObjDataOffset_4 = MessageSerializer.Read_Int32(r);
                reservedObjDataLength_4 = MessageSerializer.Read_Int32(r);

                numReservedObj_5 = MessageSerializer.Read_Int32(r);
                reservedObjDataOffset_5 = MessageSerializer.Read_Int32(r);
                reservedObjDataLength_5 = MessageSerializer.Read_Int32(r);
                return true;
            }
        }

        /// <summary>
        /// Holds the records read from one map-info file, one list per section type, and the header
        /// that says where each section lives. The lists start empty and are filled only by Read.
        /// The properties hand out the live lists, so a caller that edits them changes the body
        /// itself.
        /// </summary>
        public class MapBody
        {
            /// <summary>
            /// Given by the constructor and only read; its counts and offsets drive Read.
            /// </summary>
            MapHeader myHeader;
            List<TriggerData> triggers = new List<TriggerData>();
            List<NpcStubData> npcStubs = new List<NpcStubData>();
            List<SpawnPointData> spawnPoints = new List<SpawnPointData>();
            List<MonsterStubData> monsterStubs = new List<MonsterStubData>();
            List<WayPointData> wayPoints = new List<WayPointData>();
            List<CollectionData> collections = new List<CollectionData>();
            List<UseableObjData> useableObjs = new List<UseableObjData>();

            public List<TriggerData> mapTriggers
            {
                get { return this.triggers; }
            }

            public List<NpcStubData> mapNpcStubs
            {
                get { return this.npcStubs; }
            }

            public List<SpawnPointData> mapSpawnPoints
            {
                get { return this.spawnPoints; }
            }

            public List<MonsterStubData> mapMonsterStubs
            {
                get { return monsterStubs; }
            }

            public List<WayPointData> mapWayPoints
            {
                get { return this.wayPoints; }
            }

            public List<CollectionData> mapCollections
            {
                get { return this.collections; }
            }

            public List<UseableObjData> mapUseableObjs
            {
                get { return this.useableObjs; }
            }

            public MapBody(MapHeader header)
            {
                myHeader = header;
            }

            /// <summary>
            /// Visits the sections in its own order, which differs from the order SaveScene writes
            /// them. This works because each section starts with a seek to the absolute offset
            /// stored in the header, so no section depends on where the previous one ended. Within
            /// a section, records are read back to back, so each FillData must consume exactly one
            /// whole record.
            /// </summary>
            public bool Read(System.IO.BinaryReader r, bool needReadName)
            {
                try
                {
                    // Trigger
                    if (myHeader.numTrigger > 0)
                    {
                        // Offsets are absolute positions from the start of the file, as SaveScene
                        // took them from the writer's stream position.
                        r.BaseStream.Seek(myHeader.triggerDataOffset, SeekOrigin.Begin);
                        for (var i = 0; i < myHeader.numTrigger; ++i)
                        {
                            var data = new TriggerData();
                            // A record is kept only when FillData returns true, which for these
                            // data types means a non-empty name was read. With needReadName false
                            // those records keep an empty name and are dropped, so a section of 3
                            // records can give 0 entries.
                            if (data.FillData(r, needReadName))
                            {
                                triggers.Add(data);
                            }
                        }
                    }

                    // NpcStub
                    if (myHeader.numNpcStub > 0)
                    {
                        r.BaseStream.Seek(myHeader.npcDataOffset, SeekOrigin.Begin);
                        for (var i = 0; i < myHeader.numNpcStub; ++i)
                        {
                            var data = new NpcStubData();
                            if (data.FillData(r, needReadName))
                            {
                                npcStubs.Add(data);
                            }
                        }
                    }

                    // SpawnPoint
                    if (myHeader.numSpawnPoint > 0)
                    {
                        r.BaseStream.Seek(myHeader.spawnPointDataOffset, SeekOrigin.Begin);
                        for (var i = 0; i < myHeader.numSpawnPoint; ++i)
                        {
                            var data = new SpawnPointData();
                            if (data.FillData(r, needReadName))
                            {
                                spawnPoints.Add(data);
                            }
                        }
                    }

                    // MonsterStub
                    if (myHeader.numMonsterStub > 0)
                    {
                        r.BaseStream.Seek(myHeader.monsterDataOffset, SeekOrigin.Begin);
                        for (var i = 0; i < myHeader.numMonsterStub; ++i)
                        {
                            var data = new MonsterStubData();
                            if (data.FillData(r, needReadName))
                            {
                                monsterStubs.Add(data);
                            }                           
                        }
                    }

					// WayPoint
					if (myHeader.numWaypoint > 0)
					{
						r.BaseStream.Seek(myHeader.wayPointDataOffset, SeekOrigin.Begin);
						for (var i = 0; i < myHeader.numWaypoint; ++i)
						{
                            var data = new WayPointData();
                            if (data.FillData(r, needReadName))
                            {
                                wayPoints.Add(data);
                            }	
						}
					}

                    // Collection
                    if (myHeader.numCollectionStub > 0)
                    {
                        r.BaseStream.Seek(myHeader.collectionDataOffset, SeekOrigin.Begin);
                        for (var i = 0; i < myHeader.numCollectionStub; ++i)
                        {
                            var data = new CollectionData();
                            if (data.FillData(r, needReadName))
                            {
                                collections.Add(data);
                            }
                        }
                    }

                    // UseableObj
                    if (myHeader.numUseableObjStub > 0)
                    {
                        r.BaseStream.Seek(myHeader.useableObjDataOffset, SeekOrigin.Begin);
                        for (var i = 0; i < myHeader.numUseableObjStub; ++i)
                        {
                            var data = new UseableObjData();
                            if (data.FillData(r, needReadName))
                            {
                                useableObjs.Add(data);
                            }
                        }
                    }
                }
                catch (System.IO.IOException)
                {
                }
                // Returns true even when an IOException thrown while reading ended the loops
                // early. Records read before that point stay in the lists.
                return true;
            }
        }

        /// <summary>
        /// Takes the last '/' segment of sceneName, cuts it at its first dot and appends
        /// _MapInfo.bytes. For example, Scenes/Town/Forest.unity gives Forest_MapInfo.bytes and
        /// a.b.c gives a_MapInfo.bytes. Returns null when the file is missing or when anything
        /// throws while reading. The split runs outside the try, so sceneName must not be null.
        /// </summary>
        public static MapBody LoadSceneMsg(string sceneName, string gameObjectName = null, bool needReadName = true)
        {
            var sceneNameSegments = sceneName.Split(new char[] { '/' });
            if (sceneNameSegments.Length == 0)
                return null;
            string levelName;
            var firstPio = sceneNameSegments[sceneNameSegments.Length - 1].IndexOf('.');
            if (firstPio != -1)
            {
                levelName = sceneNameSegments[sceneNameSegments.Length - 1].Substring(0, firstPio);
            }
            else
            {
                levelName = sceneNameSegments[sceneNameSegments.Length - 1];
            }
            levelName += FileExtName;

            FileStream f = null;

            // The asset root's MapInfo/Minimap folder is looked in first on every platform.
            string fullName = Common.StringUtils.CombineString(new string[]{FileUtils.GetAssetRoot(), @"/MapInfo/Minimap/", levelName});
            // Only on iPhone does a file missing from the asset root get looked up under streaming
            // assets; other platforms have no fallback path.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                if (!System.IO.File.Exists(fullName))
                {
                    fullName = Application.streamingAssetsPath + "/MapInfo/Minimap/" + levelName;
                }
            }

            if (System.IO.File.Exists(fullName))
            {
                try
                {
                    f = new FileStream(fullName, FileMode.Open, FileAccess.Read);

                    var r = new System.IO.BinaryReader(f);

                    var header = new MapHeader();
                    // On a tag or version mismatch, Read stops early and the counts stay 0, so the
                    // body below reads no sections and an empty, non-null body comes back.
                    header.Read(r);
                    r.BaseStream.Seek(0, SeekOrigin.Begin);

                    var mapBody = new MapBody(header);
                    // MapBody.Read returns true in every case, so a body is returned whenever no
                    // exception escaped.
                    if (mapBody.Read(r, needReadName))
                    {
                        return mapBody as MapBody;
                    }
                }
                catch (System.Exception)
                {

                }
                finally
                {
                    // The stream is closed on every exit, including the return inside the try; the
                    // returned body holds the header and the record lists but no reference to the
                    // reader.
                    if (f != null)
                        f.Close();
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike LoadSceneMsg, uses the last '/' segment exactly as given, with no dot trimming
        /// and no _MapInfo.bytes tail, so the caller passes the full file name such as
        /// Forest_MapInfo.bytes. It always reads names and catches only IOException. A missing file
        /// therefore gives null, since FileNotFoundException is an IOException, while other
        /// exceptions reach the caller.
        /// </summary>
        public static MapBody LoadSceneMsg_ForWorldMap(string sceneName, string gameObjectName = null)
        {
            var sceneNameSegments = sceneName.Split(new char[] { '/' });
            if (sceneNameSegments.Length == 0)
                return null;
            var levelName = sceneNameSegments[sceneNameSegments.Length - 1];

            FileStream f = null;

            try
            {
                // There is no existence check before opening here; a missing file surfaces as the
                // caught IOException from the FileStream constructor.
                string fullName = FileUtils.GetAssetRoot() + @"/MapInfo/Minimap/" + levelName;
                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    if (!System.IO.File.Exists(fullName))
                    {
                        fullName = Application.streamingAssetsPath + "/MapInfo/Minimap/" + levelName;
                    }
                }
                
                f = new FileStream(fullName, FileMode.Open, FileAccess.Read);

                var r = new System.IO.BinaryReader(f);

                var header = new MapHeader();
                header.Read(r);
                r.BaseStream.Seek(0, SeekOrigin.Begin);

                var mapBody = new MapBody(header);
                // Names are always read, so records are kept rather than dropped as nameless.
                if (mapBody.Read(r, true))
                {
                    return mapBody as MapBody;
                }
            }
            catch (System.IO.IOException)
            {

            }
            finally
            {
                if (f != null)
                    f.Close();
            }
            return null;
        }

        public static GameObject LoadScene(string pathName, string sceneName, string gameObjectName)
        {
            var sceneNameSegments = sceneName.Split(new char[] { '/' });
            if (sceneNameSegments.Length == 0)
                return null;
            string levelName;
            var firstPio = sceneNameSegments[sceneNameSegments.Length - 1].IndexOf('.');
            if (firstPio != -1)
            {
                levelName = sceneNameSegments[sceneNameSegments.Length - 1].Substring(0, firstPio);
            }
            else
            {
                levelName = sceneNameSegments[sceneNameSegments.Length - 1];
            }
            levelName += FileExtName;

            FileStream f = null;
            try
            {
                f = new FileStream(pathName + '/' + levelName, FileMode.Open, FileAccess.Read);

                var r = new System.IO.BinaryReader(f);

                var header = new MapHeader();
                header.Read(r);
            }
            catch (System.IO.IOException)
            {

            }
            finally
            {
                if (f != null)
                    f.Close();
            }
            return null;
        }

        /// <summary>
        /// Rebuilds the scene object hierarchy. It reads the XML tree for sceneName plus an
        /// optional _suffix, resets the root, makes sure a [WayPoint] child exists and loads the
        /// waypoint byte file into that child. sceneName is used as given, with no '/' splitting or
        /// dot trimming. Never returns null: a missing file is logged, and a missing file or a null
        /// tree both fall back to an empty GameObject.
        /// </summary>
        public static GameObject LoadScene(string sceneName, string suffix = null)
        {
            string relativeName = "/MapInfo/" + sceneName;
            if (!string.IsNullOrEmpty(suffix))
            {
                // For example, sceneName Forest with suffix night gives /MapInfo/Forest_night,
                // later extended to Forest_night_MapInfo.xml and Forest_night_wayPoint.bytes.
                relativeName = relativeName + "_" + suffix;
            }

            string fullName = FileUtils.GetAssetRoot() + relativeName + XmlExtName;
            // On iPhone only, the XML is looked up under streaming assets when the asset root
            // lacks it.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                if (!System.IO.File.Exists(fullName))
                {
                    fullName = Application.streamingAssetsPath + relativeName + XmlExtName;
                }
            }

            GameObject root = null;
            if (System.IO.File.Exists(fullName))
            {
                root = ObjectSerializer.DeserializeTree(fullName);
            }
            else
            {
                Debug.LogError("Load scene failed:" + fullName);
            }
            if (root == null)
            {
                root = new GameObject();
            }
            // The root is always renamed and reset to the origin with identity rotation and unit
            // scale, whatever the deserialized tree held.
            root.name = "[SceneObjects]";
            root.transform.position = Vector3.zero;
            root.transform.rotation = Quaternion.identity;
            root.transform.localScale = Vector3.one;

            // Reuses a child named [WayPoint] if the loaded tree has one, and creates it
            // otherwise.
            var wayPointRoot = root.transform.FindChild("[WayPoint]");
            if (wayPointRoot == null)
            {
                var wayPointObj = new GameObject("[WayPoint]");
                wayPointRoot = wayPointObj.transform;
                wayPointRoot.position = Vector3.zero;
                wayPointRoot.rotation = Quaternion.identity;
                wayPointRoot.localScale = Vector3.one;
                // Setting parent keeps the world transform; because the root was just reset to
                // identity, the local values also end up at the origin with identity rotation and
                // unit scale.
                wayPointRoot.parent = root.transform;
                // Copies the root's layer to the new child.
                wayPointRoot.gameObject.layer = root.layer;
            }

            // Same relativeName as the XML, so the byte file sits beside it, with the same iPhone
            // fallback below.
            fullName = FileUtils.GetAssetRoot() + relativeName + WayPointByteName;
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                if (!System.IO.File.Exists(fullName))
                {
                    fullName = Application.streamingAssetsPath + relativeName + WayPointByteName;
                }
            }
            // Called without an existence check on fullName.
            WayPointPlanData.LoadWayPointDate(wayPointRoot.gameObject, fullName);
            return root;
        }
#endregion

#region _SceneUtils_Save
        /// <summary>
        /// Writes the map-info binary for the marker components under root into pathName. The name
        /// follows LoadSceneMsg's rule plus an optional _suffix, so Levels/Forest.unity with suffix
        /// night gives Forest_night_MapInfo.bytes. Returns true once the file is fully written and
        /// false after an IOException; other exceptions, such as from a null root, reach the
        /// caller. As a side effect it renumbers triggers, spawn points and waypoints and renames
        /// some waypoint objects in the scene.
        /// </summary>
        public static bool SaveScene(string pathName, string sceneName, GameObject root, string suffix = null)
        {
            var sceneNameSegments = sceneName.Split(new char[] { '/' });
            if (sceneNameSegments.Length == 0)
                return false;
            var levelName = "";

            var firstPio = sceneNameSegments[sceneNameSegments.Length - 1].IndexOf('.');
            if (firstPio != -1)
            {
                levelName = sceneNameSegments[sceneNameSegments.Length - 1].Substring(0, firstPio);
            }
            else
            {
                levelName = sceneNameSegments[sceneNameSegments.Length - 1];
            }
            if (!string.IsNullOrEmpty(suffix))
            {
                levelName = levelName + "_" + suffix;
            }
            levelName += FileExtName;

            // Pack
            FileStream f = null;
            WayPoint[] wayPoints;
            Trigger[] triggers;
            NpcStub[] npcStubs;
            SpawnPoint[] spawnPoints;
            MonsterStub[] monsterStubs;
            CollectionStub[] collectionStubs;
            UseableObjStub[] useableObjStubs;
            TransferTrigger[] transferTriggers;

            try
            {
                // The true argument includes inactive objects, so disabled markers are saved too.
                // The order returned here fixes each record's place in the file and the ids
                // assigned below.
                wayPoints = root.GetComponentsInChildren<WayPoint>(true);
                if (wayPoints.Length == 0)
                {
                    // A scene without waypoints is only logged; the file is still written with an
                    // empty waypoint section.
                    Common.ULogFile.sharedInstance.LogError("No WayPoint for this scene! Please add WayPoint for this scene: " + sceneName);
                }
                triggers = root.GetComponentsInChildren<Trigger>(true);
                npcStubs = root.GetComponentsInChildren<NpcStub>(true);
                spawnPoints = root.GetComponentsInChildren<SpawnPoint>(true);
                monsterStubs = root.GetComponentsInChildren<MonsterStub>(true);
                collectionStubs = root.GetComponentsInChildren<CollectionStub>(true);
                useableObjStubs = root.GetComponentsInChildren<UseableObjStub>(true);
                transferTriggers = root.GetComponentsInChildren<TransferTrigger>(true);

                // Stage 1: store the map header. 
                f = new FileStream(pathName + '/' + levelName, FileMode.Create, FileAccess.Write);
                var w = new BinaryWriter(f);
                // The first Save writes a placeholder header (counts 0, offsets -1) only to
                // reserve its bytes. The real values are known only after every section is
                // written, and are saved over it at the end.
                var header = new MapHeader();

                // 保存Header
                header.Save(w);

                // Position right after the placeholder header.
                header.headerSize = (int)w.BaseStream.Position;

                // 保存Triggers
                header.numTrigger = triggers.Length;
                // Each section records its start as the current position and its length as the end
                // position minus that start; a section running from 200 to 520 gets offset 200 and
                // length 320.
                header.triggerDataOffset = (int)w.BaseStream.Position;
                for (var i = 0; i < triggers.Length; ++i)
                {
                    // Trigger ids are 1-based and written back into the scene component, so they
                    // follow the GetComponentsInChildren order and change when that order changes.
                    triggers[i].m_id = i + 1;
                    triggers[i].Serialize(w);
                }
                header.triggerDataLength = (int)w.BaseStream.Position - header.triggerDataOffset;

                // 保存SpawnPoints
                header.numSpawnPoint = spawnPoints.Length;
                header.spawnPointDataOffset = (int)w.BaseStream.Position;
                for (var i = 0; i < spawnPoints.Length; ++i)
                {
                    // Spawn points are numbered the same 1-based way; the NPC, monster, collection
                    // and useable marker loops below assign no ids.
                    spawnPoints[i].m_id = i + 1;
                    spawnPoints[i].Serialize(w);
                }
                header.spawnPointDataLength = (int)w.BaseStream.Position - header.spawnPointDataOffset;

                // 保存NpcStubs
                header.numNpcStub = npcStubs.Length;
                header.npcDataOffset = (int)w.BaseStream.Position;
                for (int i = 0; i < npcStubs.Length; ++i)
                {
                    npcStubs[i].Serialize(w);
                }
                header.npcDataLength = (int)w.BaseStream.Position - header.npcDataOffset;

                // 保存MonsterStubs
                header.numMonsterStub = monsterStubs.Length;
                header.monsterDataOffset = (int)w.BaseStream.Position;
                for (int i = 0; i < monsterStubs.Length; ++i)
                {
                    monsterStubs[i].Serialize(w);
                }
                header.monsterDataLength = (int)w.BaseStream.Position - header.monsterDataOffset;    

                // 保存CollectionStubs
                header.numCollectionStub = collectionStubs.Length;
                header.collectionDataOffset = (int)w.BaseStream.Position;
                for (int i = 0; i < collectionStubs.Length; ++i)
                {
                    collectionStubs[i].Serialize(w);
                }
                header.collectionLength = (int)w.BaseStream.Position - header.collectionDataOffset;


                // 保存UseableObjStubs
                header.numUseableObjStub = useableObjStubs.Length;
                header.useableObjDataOffset = (int)w.BaseStream.Position;
                for (int i = 0; i < useableObjStubs.Length; ++i)
                {
                    useableObjStubs[i].Serialize(w);
                }
                header.useableObjLength = (int)w.BaseStream.Position - header.useableObjDataOffset;

                // 保存WayPoints
                if (wayPoints.Length > 0)
                {
                    // Of the waypoints named exactly WayPoint, the first keeps its name and the
                    // rest get _1, _2 and so on in array order, so three such objects become
                    // WayPoint, WayPoint_1 and WayPoint_2. This renames the scene objects
                    // themselves.
                    var findWayPoints = System.Array.FindAll<WayPoint>(wayPoints, (WayPoint wp) => { return wp.gameObject.name.Equals("WayPoint"); });
                    if (findWayPoints.Length > 0)
                    {
                        for (int i = 1; i < findWayPoints.Length; ++i)
                        {
                            findWayPoints[i].gameObject.name = findWayPoints[i].gameObject.name + string.Format("_{0}", i);
                        }
                    }
                }
                for (int i = 0; i < wayPoints.Length; ++i)
                {
                    // Waypoint ids are 0-based, unlike the 1-based trigger and spawn point ids,
                    // and equal the index in wayPoints.
                    wayPoints[i].m_id = i;
                }
                header.numWaypoint = wayPoints.Length;
                header.wayPointDataOffset = (int)w.BaseStream.Position;
                foreach (var wayPoint in wayPoints)
                {
                    // Copies the object name, after the renaming above, into m_name so that this
                    // name is what gets serialized.
                    wayPoint.m_name = wayPoint.name;
                    wayPoint.Serialize(w);
                }
                header.wayPointDataLength = (int)w.BaseStream.Position - header.wayPointDataOffset;

                // End-of-file.
                MessageSerializer.Write_StringFixSize(w, "EOF", 4);

                // fileSize includes the EOF marker just written.
                header.fileSize = (int)w.BaseStream.Position;
                // Rewinding and saving again overwrites the placeholder with the final counts,
                // offsets and lengths. The section data after headerSize stays intact only if this
                // second Save takes the same number of bytes as the first.
                w.Seek(0, SeekOrigin.Begin);
                header.Save(w);

                // The finally block closes the file before this value reaches the caller.
                return true;
            }
            catch (System.IO.IOException)
            {

            }
            finally
            {
                if (f != null)
                    f.Close();
            }
            // Reached only after an IOException was caught.
            return false;
        }
#endregion
    }
}
