/*
 * Loads per-map layout data (ground size on x and z, camera position on x and z, and a world-map
 * scale) from an XML file under the asset root, and serves it by map name. Initialize calls
 * InitInfoReader, which parses the file with Mono.Xml's SecurityParser, turns each child element
 * of the root into a MapInfoPassData keyed by the element's tag, and stores it in
 * m_mapInfo_PassData. ReadMapData then copies one stored entry into the public fields size_x,
 * size_z, camera_position_x, camera_position_z and worldMap_scale, which callers read afterwards,
 * so each lookup overwrites the values of the previous one. A JSON route reads the same kind of
 * data through SimpleJSON.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Globalization;
using System.Security;
using UnityEngine;
using System.Xml;
using System.Collections;
using Mono.Xml;
using SimpleJSON;

public class WorldMapInfoReader : Singleton<WorldMapInfoReader>
{
    public enum MapCategory
    {
        MiniMap,
        WorldMap,
    };

    #region MapInfoPassData 临时数据存储结构----------------------------------

    /// <summary>
    /// One map's entry: the world map stores zero camera values and carries its scale in mapScale,
    /// while other maps keep the default scale of 1.
    /// </summary>
    public class MapInfoPassData
    {
        public string mapName = string.Empty;
        public float size_x = 0f;
        public float size_z = 0f;
        public float camera_position_x = 0f;
        public float camera_position_z = 0f;

        public float mapScale = 1f;

        public MapInfoPassData(string _mapName, float _size_x, float _size_z, float _camera_position_x, float _camera_position_z, float _mapScale  = 1)
        {
            this.mapName = _mapName;
            this.size_x = _size_x;
            this.size_z = _size_z;
            this.camera_position_x = _camera_position_x;
            this.camera_position_z = _camera_position_z;
            this.mapScale = _mapScale;
        }
        public MapInfoPassData()
        {
           
        }
    }
    #endregion

    #region  Map Info Data File Read attribute Def  MiniMapInWorldMapInfo.xml------------------------
    public static readonly string msr_miniMapInWorldMapInfo = "MiniMapInWorldMapInfo.json";
    public static readonly string msr_miniMapInWorldMapInfo_XML = "MiniMapInWorldMapInfo.xml";

    public static readonly string msr_miniMapInWorldMapInfo_XMLRoot = "MiniMapInWorldMapInfo";
 
    /// <summary>
    /// 读数据表属性名
    /// </summary>
    public const string attrSizeXName = "size_x";
    /// <summary>
    /// Like size_x, these strings are read as XML attribute names by ReadDataFromXMLNode and as
    /// JSON keys by ReadDataFromJsonNode.
    /// </summary>
    public const string attrSizeZName = "size_z";
    public const string attrCameraXName = "camera_position_x";
    public const string attrCameraZName = "camera_position_z";

    //世界地图比例放到地图信息里面
    public const string attrWorldMapScaleName = "WorldMapScale";

    
    //为了能得到地图基础信息，外面的类得有一次访问到此类的权限
    //此处改成只能读程序里面的副本，在程序的Initial里面读取配置表或用程序的副本修改数据，数据请求从这里出去
    public float size_x = 0f;
    public float size_z = 0f;
    public float camera_position_x = 0f;
    public float camera_position_z = 0f;


    /// <summary>
    /// Keyed by XML element tag, which is the map name; filled by InitInfoReader, cleared by
    /// Uninitialize, and handed out by reference through getMapInfoPassDataDict.
    /// </summary>
    private Dictionary<string, MapInfoPassData> m_mapInfo_PassData = new Dictionary<string, MapInfoPassData>();
    public Dictionary<string, MapInfoPassData> getMapInfoPassDataDict { get { return m_mapInfo_PassData; } }




    #endregion

    #region  Map Info Data File Read attribute Def  MapInfoData.xml  -------------------------------------

    public readonly string attrWorldMapTempDataName = "TempData";
    
    // 世界地图比例 
    public float worldMap_scale = 1f;

    public static string jsonFilePath
    {
        get
        {
            // Example: with an asset root of "Assets/Res" this yields
            // "Assets/Res/MapInfo/Minimap/MiniMapInWorldMapInfo.json"; xmlFilePath builds the same
            // path with the .xml name.
            return string.Format("{0}/{1}", Common.FileUtils.GetAssetRoot() + "/MapInfo/Minimap", msr_miniMapInWorldMapInfo);
        }
    }
    public static string xmlFilePath { get { return string.Format("{0}/{1}", Common.FileUtils.GetAssetRoot() + "/MapInfo/Minimap", msr_miniMapInWorldMapInfo_XML); } }

    /// <summary>
    /// Parsed XML root from the last InitInfoReader run that found the file, or an empty root
    /// element when the file existed but did not parse.
    /// </summary>
    private SecurityElement dom;

    public SecurityElement getDom { get { return dom; } }

    #endregion

    public WorldMapInfoReader()//构造函数
    {
        if (m_mapInfo_PassData == null) { m_mapInfo_PassData = new Dictionary<string, MapInfoPassData>(); }
    }

    public override void Initialize()
    {
        if (m_mapInfo_PassData == null) { m_mapInfo_PassData = new Dictionary<string, MapInfoPassData>(); }
        InitInfoReader();
    }

    public override void Uninitialize()
    {
        // Only the cached entries are cleared; dom and the public fields keep their last values.
        if (m_mapInfo_PassData != null) { m_mapInfo_PassData.Clear(); }
    }

    public static void DestroyMe()
    {
        WorldMapInfoReader.Instance.Uninitialize();
    }

    public void InitInfoReader()
    {
        if (null == m_mapInfo_PassData) { return; }
        // The cache is emptied before the file check, so a missing file leaves no map data, while
        // dom keeps whatever the previous run stored.
        m_mapInfo_PassData.Clear();

        var fullFilePath = xmlFilePath;
        if (!File.Exists(fullFilePath))
        {
            return;
        }

        SecurityParser sp = Mono.Xml.MonoXmlUtils.LoadXml(fullFilePath);
        dom = null;
        if (sp != null)
        {
            // dom is reset and only set again on a successful parse, so a failed parse falls through to the
            // empty root below with no children.
            dom = sp.ToXml();
        }

        // 如果没有就创建新的XML
        if (dom == null)
        {
            dom = new SecurityElement(msr_miniMapInWorldMapInfo_XMLRoot);
        }

        if (dom != null)
        {
            SecurityElement rootNode = dom;
            ArrayList mapNodeList = rootNode.Children;
            if (mapNodeList != null)
            {
                for (int i = 0; i < mapNodeList.Count; ++i)
                {
                    SecurityElement mapNode = mapNodeList[i] as SecurityElement;
                    if (mapNode != null)
                    {
                        string mapName = mapNode.Tag;
                        // An element that fails to parse yields null and is skipped, leaving that
                        // map without data.
                        MapInfoPassData mapInfoPassData = ReadDataFromXMLNode(mapName, mapNode);
                        if (mapInfoPassData != null)
                        {
                            // Uses indexer assignment rather than Add, so a repeated tag replaces
                            // the earlier entry instead of throwing.
                            m_mapInfo_PassData[mapName] = mapInfoPassData;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reads one map's entry from a JSON object. Ordinary maps need all four of size_x, size_z,
    /// camera_position_x and camera_position_z; the world map needs only the two sizes, plus an
    /// optional WorldMapScale that defaults to 1. Numbers go through ParseFloatNodeValue, so they
    /// are parsed with the current culture.
    /// </summary>
    private MapInfoPassData ReadDataFromJsonNode(string mapName, SimpleJSON.JSONNode tagMap)
    {
        if (tagMap != null)
        {
            //初始化
            float mapSizeX = 100;
            float mapSizeZ = 100;
            float mapCameraPosX = 50;
            float mapCameraPosZ = 50;

            // The map named "WorldMap" (the enum name) takes the scale branch; every other name
            // takes the camera branch.
            if (mapName != MapCategory.WorldMap.ToString())
            {
                bool isSucceedFindX = false, isSucceedFindZ = false, isSucceedFindCameraPosX = false, isSucceedFindCameraPosZ = false;
                bool isSucceed = false;

                isSucceedFindX = ParseFloatNodeValue(tagMap, attrSizeXName, ref mapSizeX);
                isSucceedFindZ = ParseFloatNodeValue(tagMap, attrSizeZName, ref mapSizeZ);
                isSucceedFindCameraPosX = ParseFloatNodeValue(tagMap, attrCameraXName, ref mapCameraPosX);
                isSucceedFindCameraPosZ = ParseFloatNodeValue(tagMap, attrCameraZName, ref mapCameraPosZ);

                // A single missing or unparsable key returns null, so the 100/50 starting values
                // never reach a result.
                isSucceed = isSucceedFindX && isSucceedFindZ && isSucceedFindCameraPosX && isSucceedFindCameraPosZ;

                if (isSucceed)
                {
                    return new MapInfoPassData(mapName, mapSizeX, mapSizeZ, mapCameraPosX, mapCameraPosZ);
                }
            }
            else
            {
                float scaleValue = 0f;

                if (ParseFloatNodeValue(tagMap, attrSizeXName, ref mapSizeX) && ParseFloatNodeValue(tagMap, attrSizeZName, ref mapSizeZ))
                {
                    return new MapInfoPassData(mapName, mapSizeX, mapSizeZ, 0, 0,
                        (ParseFloatNodeValue(tagMap, attrWorldMapScaleName, ref scaleValue) ? scaleValue : 1));
                }
            }
        }

        return null;
    }


    /// <summary>
    /// XML counterpart of ReadDataFromJsonNode with the same required attributes, but values are
    /// parsed with the invariant culture, and the chain stops at the first attribute that is
    /// missing or unparsable.
    /// </summary>
    private MapInfoPassData ReadDataFromXMLNode(string mapName, SecurityElement tagNode)
    {
        if (tagNode != null)
        {
            //初始化
            float mapSizeX = 100;
            float mapSizeZ = 100;
            float mapCameraPosX = 50;
            float mapCameraPosZ = 50;

            if (mapName != MapCategory.WorldMap.ToString())
            {
                if (TryParseInvariant(tagNode.Attribute(attrSizeXName), out mapSizeX) &&
                    TryParseInvariant(tagNode.Attribute(attrSizeZName), out mapSizeZ) &&
                    TryParseInvariant(tagNode.Attribute(attrCameraXName), out mapCameraPosX) &&
                    TryParseInvariant(tagNode.Attribute(attrCameraZName), out mapCameraPosZ)
                )
                {
                    return new MapInfoPassData(mapName, mapSizeX, mapSizeZ, mapCameraPosX, mapCameraPosZ);
                }
            }
            else
            {
                float scaleValue = 0f;

                if (TryParseInvariant(tagNode.Attribute(attrSizeXName), out mapSizeX) &&
                    TryParseInvariant(tagNode.Attribute(attrSizeZName), out mapSizeZ))
                {
                    // Camera values are stored as 0 for the world map, and the scale falls back to
                    // 1 when WorldMapScale is absent or unparsable. For example, no attribute
                    // gives mapScale 1, and "0.5" gives 0.5.
                    return new MapInfoPassData(mapName, mapSizeX, mapSizeZ, 0, 0,
                        TryParseInvariant(tagNode.Attribute(attrWorldMapScaleName), out scaleValue) ? scaleValue : 1);
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Returns false and leaves the public fields untouched when the name is unknown; mapCategory
    /// is not consulted.
    /// </summary>
    public bool ReadMapData(string mapName, MapCategory mapCategory)
    {
        bool getSucceed = false;

        MapInfoPassData mapInfoPassData = null;
        if (m_mapInfo_PassData != null && m_mapInfo_PassData.TryGetValue(mapName, out mapInfoPassData))
        {
            if (mapInfoPassData != null)
            {
                getSucceed = true;
                size_x = mapInfoPassData.size_x;
                size_z = mapInfoPassData.size_z;
                camera_position_x = mapInfoPassData.camera_position_x;
                camera_position_z = mapInfoPassData.camera_position_z;

                worldMap_scale = mapInfoPassData.mapScale;
            }
        }

        return getSucceed;
    }

    /// <summary>
    /// When the lookup yields null, returns false and leaves output unchanged. Otherwise it returns
    /// whether the value's text parses, and a failed parse sets output to 0.
    /// </summary>
    private static bool ParseFloatNodeValue(SimpleJSON.JSONNode node, string nodeName, ref float output)
    {
        if (node != null)
        {
            SimpleJSON.JSONNode nodeValue = node[nodeName];

            if (nodeValue != null)
            {
                return float.TryParse(nodeValue.Value, out output);
            }
        }

        return false;
    }

    private static bool TryParseInvariant(string s, out float result)
    {
        // Accepts signs, decimals, exponents and thousands separators in invariant form, so
        // "1,024.5" becomes 1024.5 whatever the device locale; null or empty input returns false.
        return float.TryParse(s, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result);
    }

    /// <summary>
    /// 从 MiniMapPassData 文件中拿地图的信息
    /// </summary>
    /// <param name="mapInfoFilePath"></param>
    /// <param name="attrSizeXName"></param>
    /// <param name="mapSizeX"></param>
    /// <param name="attrSizeZName"></param>
    /// <param name="mapSizeZ"></param>
    /// <param name="attrCameraXName"></param>
    /// <param name="mapCameraPosX"></param>
    /// <param name="attrCameraZName"></param>
    /// <param name="mapCameraPosZ"></param>

    public bool GetMiniMapDataFromPassData(string mapInfoFilePath, string mapName,
                                            string attrSizeXName, out float mapSizeX,
                                            string attrSizeZName, out float mapSizeZ,
                                            string attrCameraXName, out float mapCameraPosX,
                                            string attrCameraZName, out float mapCameraPosZ
                                            )
    {
        // These values stay in the out parameters when the file is missing or yields no JSON.
        mapSizeX = 100;
        mapSizeZ = 100;
        mapCameraPosX = 50;
        mapCameraPosZ = 50;

        // 尝试读取json
        SimpleJSON.JSONNode jsonFile = File.Exists(mapInfoFilePath) ? ReadJsonFile(mapInfoFilePath) : null;

        if (jsonFile != null)
        {
            // Hands the parsed root to the overload that takes a JSON node, which must assign
            // every out value.
            return GetMiniMapDataFromPassData(jsonFile, mapName, attrSizeXName, out mapSizeX, attrSizeZName, out mapSizeZ, attrCameraXName, out mapCameraPosX, attrCameraZName, out mapCameraPosZ);
        }

        Debug.LogError("Map Info Read Error!!!!");

        return false;
    }


    public void WriteDataToMapData(string mapName, string attrSizeXName, float mapSizeX,
                                string attrSizeZName, float mapSizeZ,
                                string attrCameraXName, float mapCameraPosX,
                                string attrCameraZName, float mapCameraPosZ)
    {
        if (dom == null)
            return;
    }


    /// <summary>
    /// The ref parameter lets the caller receive the new JSONClass created when node is null;
    /// otherwise the key is set or replaced on the existing node.
    /// </summary>
    private static void AddOrCreateNode(ref SimpleJSON.JSONNode node, string attName, float attData)
    {
        if (node == null)
        {
            node = new SimpleJSON.JSONClass();
            node.Add(attName, new SimpleJSON.JSONData(attData));
        }
        else
        {
            node[attName] = new SimpleJSON.JSONData(attData);
        }
    }

    //根据绝对文件路径读取json Key-Value文件,
    public static SimpleJSON.JSONNode ReadJsonFile(string fullPath_json, FileMode mode = FileMode.Open)
    {
        // Returns null for an empty file, or when reading or parsing throws; in that case the
        // exception is logged. Opening the stream sits outside the try, so a missing file throws
        // to the caller, which is why GetMiniMapDataFromPassData checks File.Exists first.
        JSONNode mainNode = null;
        using (Stream stream = new FileStream(fullPath_json, mode, FileAccess.Read))
        {
            if (stream != null)
            {
                using (StreamReader streamReader = new StreamReader(stream, Encoding.UTF8))
                    if (streamReader != null)
                    {
                        try
                        {
                            string jsonStr = streamReader.ReadToEnd();

                            if (!string.IsNullOrEmpty(jsonStr))
                            {
                                mainNode = SimpleJSON.JSON.Parse(jsonStr);
                            }
                        }
                        catch (System.Exception e)
                        {
                            Debug.LogError(e.ToString());
                        }

                        streamReader.Close();
                    }
            }

            stream.Close();
        }
        return mainNode;
    }
}
