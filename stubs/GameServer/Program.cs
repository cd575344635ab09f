// Plain stand-in for the game's servers, on 127.0.0.1 only: the server list (and any file under
// its www folder, such as notices and version files) over HTTP, the login server and the game
// server over TCP, speaking the framing of Network.Framing with the game assembly's message
// classes. It answers the login, the role list, role creation and deletion, and entering the map
// (with the NPCs its MapInfo file places), from what the client sent; it keeps a role's home
// (created, or typed on its console) and answers its home info, and EnterHome moves the player
// onto the home's map (then says whose home it is and sends its layout) and LeaveCopyMap there
// back to where it stood; it keeps a role's variables as the client saves them and sends them
// on entering; it keeps nothing else, logs
// every message it gets, and sends the clients any message typed on its console (or read from a
// file with "file PATH"):
//     TypeName m_field=value m_other=value
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Network;
using Network.Messages;

namespace GameServer
{
    public class Settings
    {
        public string Host = "127.0.0.1";
        public int HttpPort = 18080;
        public int LoginPort = 18081;
        public int GamePort = 18082;
        public string WwwFolder;

        /// <summary>Reads key=value lines (httpPort, loginPort, gamePort); missing keys keep defaults.</summary>
        public static Settings Load(string path)
        {
            Settings s = new Settings();
            if (path != null && File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path))
                {
                    int eq = line.IndexOf('=');
                    if (line.TrimStart().StartsWith("#") || eq <= 0) continue;
                    string key = line.Substring(0, eq).Trim(), value = line.Substring(eq + 1).Trim();
                    if (key == "httpPort") s.HttpPort = int.Parse(value);
                    else if (key == "loginPort") s.LoginPort = int.Parse(value);
                    else if (key == "gamePort") s.GamePort = int.Parse(value);
                }
                s.WwwFolder = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(path)), "server");
            }
            return s;
        }
    }

    /// <summary>One client connection: reads frames on its own thread, writes under a lock.</summary>
    public class Connection
    {
        private readonly TcpClient m_client;
        private readonly Stream m_stream;
        private readonly object m_writeLock = new object();
        public readonly string Name;

        public Connection(TcpClient client, string name)
        {
            m_client = client;
            m_stream = client.GetStream();
            Name = name;
        }

        /// <summary>Sends the messages in one write, so that they arrive together.</summary>
        public void Send(params BaseMessage[] msgs)
        {
            MemoryStream frames = new MemoryStream();
            foreach (BaseMessage msg in msgs)
            {
                byte[] frame = Framing.Encode(msg);
                frames.Write(frame, 0, frame.Length);
            }
            lock (m_writeLock)
            {
                m_stream.Write(frames.GetBuffer(), 0, (int)frames.Length);
                m_stream.Flush();
            }
            foreach (BaseMessage msg in msgs) Server.Log(Name + " <- " + msg.GetType().Name);
        }

        /// <summary>Ends the connection, as a network drop does.</summary>
        public void Drop()
        {
            m_client.Close();
        }

        /// <summary>Calls onMessage for each message until the client closes.</summary>
        public void Run(Action<Connection, BaseMessage> onMessage)
        {
            try
            {
                MessageType id;
                byte[] body;
                while (Framing.ReadFrame(m_stream, out id, out body))
                {
                    BaseMessage msg = Framing.DecodeAny(id, body);
                    Server.Log(Name + " -> " + (msg == null ? "unknown id " + (int)id : Server.Describe(msg)));
                    if (msg != null) onMessage(this, msg);
                }
            }
            catch (Exception e) when (e is IOException || e is InvalidDataException || e is ObjectDisposedException)
            {
                Server.Log(Name + " closed: " + e.Message);
            }
            finally
            {
                m_client.Close();
            }
        }
    }

    public class Role
    {
        public ulong Id;
        public string Name;
        public int Career, Sex, Head, Race, Camp, Level = 1, MapId;
        public float X = 20f, Y = 20f;
        /// <summary>When the role was made (seconds since 1970).</summary>
        public long Created;
        /// <summary>The role's home (home id 0: none yet) and the furniture placed in it.</summary>
        public GS2U_HomeInfo Home;
        public List<HomeLayoutInfo> Furniture = new List<HomeLayoutInfo>();
        /// <summary>The role's server variables (number to value), as the client saves them
        /// (Any_UpdateVariant); a new role's are the guide's progress, 35007 (the last step done)
        /// and 35008 (the step under way), at 0.</summary>
        public Dictionary<int, int> Variables = new Dictionary<int, int> { { 35007, 0 }, { 35008, 0 } };

        public GS2U_HomeInfo HomeInfo()
        {
            return Home ?? new GS2U_HomeInfo { m_ownerID = Id };
        }
    }

    public class Server
    {
        public static readonly object LogLock = new object();
        public static TextWriter LogWriter = Console.Out;

        public static void Log(string line)
        {
            lock (LogLock) LogWriter.WriteLine("[server] " + line);
        }

        public readonly Settings Settings;
        private readonly List<Connection> m_gameClients = new List<Connection>();
        private readonly List<Role> m_roles = new List<Role>();
        private readonly Dictionary<Connection, Role> m_entering = new Dictionary<Connection, Role>();
        private ulong m_nextRoleId = 1000;
        private readonly List<TcpListener> m_listeners = new List<TcpListener>();
        private HttpListener m_http;
        public int MapId = 1;
        /// <summary>The map of the last map change sent (its NPCs follow once the client has loaded it).</summary>
        private int m_changedMap;
        /// <summary>The home, a map of its own (mapsetting type 3, subtype 31).</summary>
        public const int HomeMap = 6001;
        /// <summary>The player's map and the spot it last stood at; the same of the map it left for
        /// a home (null outside a home), where LeaveCopyMap takes it back.</summary>
        private Any_ChangeMap m_at = new Any_ChangeMap(), m_homeReturn;
        /// <summary>The role in the world, and the role whose home it is entering or in (null: none it keeps).</summary>
        private Role m_player, m_homeOwner;
        /// <summary>Milliseconds between the map change and the select result on entering the game
        /// (0: one write), as a real server may send them apart.</summary>
        public int EnterGap;

        public Server(Settings settings)
        {
            Settings = settings;
        }

        public void Start()
        {
            Listen(Settings.LoginPort, "login", OnLoginMessage);
            Listen(Settings.GamePort, "game", OnGameMessage);
            m_http = new HttpListener();
            m_http.Prefixes.Add("http://" + Settings.Host + ":" + Settings.HttpPort + "/");
            m_http.Start();
            new Thread(ServeHttp) { IsBackground = true }.Start();
            Log("serving http " + Settings.HttpPort + ", login " + Settings.LoginPort + ", game " + Settings.GamePort + " on " + Settings.Host);
        }

        public void Stop()
        {
            foreach (TcpListener l in m_listeners) l.Stop();
            if (m_http != null) m_http.Close();
        }

        private void Listen(int port, string name, Action<Connection, BaseMessage> handler)
        {
            TcpListener listener = new TcpListener(IPAddress.Parse(Settings.Host), port);
            listener.Start();
            m_listeners.Add(listener);
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient client = listener.AcceptTcpClient();
                        Connection conn = new Connection(client, name);
                        if (name == "game") lock (m_gameClients) m_gameClients.Add(conn);
                        new Thread(() =>
                        {
                            conn.Run(handler);
                            lock (m_gameClients) m_gameClients.Remove(conn);
                        }) { IsBackground = true }.Start();
                    }
                }
                catch (SocketException) { }
            }) { IsBackground = true }.Start();
        }

        /// <summary>The names of the servers the list shows (ids 1, 2, ...), all this login server;
        /// "servers NAME,NAME" on the console sets them.</summary>
        public List<string> ServerNames = new List<string> { "Local" };

        /// <summary>The server list the client's launcher parses (error_code, data.list[], announcement).</summary>
        public string ServerListJson()
        {
            List<string> rows = new List<string>();
            string[] names;
            lock (ServerNames) names = ServerNames.ToArray();
            for (int i = 0; i < names.Length; i++)
                rows.Add("{\"serverid\":\"" + (i + 1) + "\",\"name\":\"" + names[i] + "\",\"status\":\"open\",\"label\":\"0\",\"ip\":\""
                    + Settings.Host + "\",\"port\":\"" + Settings.LoginPort + "\",\"version\":\"1\",\"open_time\":\"2020-01-01 00:00:00\",\"white_key\":\"\"}");
            return "{\"error_code\":\"P1111\",\"data\":{\"list\":[" + string.Join(",", rows) + "]},"
                + "\"announcement\":{\"content\":\"\"}}";
        }

        private void ServeHttp()
        {
            while (m_http.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = m_http.GetContext(); }
                catch (Exception) { return; }
                string path = ctx.Request.Url.AbsolutePath.Trim('/');
                byte[] body = null;
                if (path.EndsWith("serverlist")) body = Encoding.UTF8.GetBytes(ServerListJson());
                else if (Settings.WwwFolder != null && !path.Contains("..") && File.Exists(Path.Combine(Settings.WwwFolder, path)))
                    body = File.ReadAllBytes(Path.Combine(Settings.WwwFolder, path));
                Log("http " + ctx.Request.HttpMethod + " /" + path + (body == null ? " 404" : " 200"));
                ctx.Response.StatusCode = body == null ? 404 : 200;
                if (body != null) ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }
        }

        private void OnLoginMessage(Connection conn, BaseMessage msg)
        {
            if (msg is U2LS_Login_Normal)
            {
                LS2U_LoginResult result = new LS2U_LoginResult();
                Set(result, "m_result", "0");
                Set(result, "m_accountID", "1");
                Set(result, "m_identity", Get(msg, "m_platformAccount"));
                conn.Send(result);
            }
            else if (msg is U2LS_RequestGSLine)
            {
                GameServerInfo info = new GameServerInfo();
                Set(info, "m_ip", Settings.Host);
                Set(info, "m_port", Settings.GamePort.ToString());
                Set(info, "m_lineid", "1");
                Set(info, "m_name", "Line 1");
                Set(info, "m_state", "0");
                LS2U_GameLineServerList list = new LS2U_GameLineServerList();
                list.m_gameServers.Add(info);
                conn.Send(list);
            }
        }

        private void OnGameMessage(Connection conn, BaseMessage msg)
        {
            if (msg is U2GS_RequestLogin)
            {
                GS2U_LoginResult result = new GS2U_LoginResult();
                Set(result, "m_result", "0");
                conn.Send(result);
                conn.Send(RoleList());
            }
            else if (msg is U2GS_RequestCreatePlayer)
            {
                string name = Get(msg, "m_name");
                GS2U_CreatePlayerResult result = new GS2U_CreatePlayerResult();
                Role role = null;
                lock (m_roles)
                {
                    if (string.IsNullOrEmpty(name) || m_roles.Exists(r => r.Name == name))
                    {
                        // No role id and code 0: the game's answer to a taken name.
                        Set(result, "m_errorCode", "0");
                    }
                    else
                    {
                        role = new Role { Id = m_nextRoleId++, Name = name, MapId = MapId, Created = DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
                        int.TryParse(Get(msg, "m_career"), out role.Career);
                        int.TryParse(Get(msg, "m_sex"), out role.Sex);
                        int.TryParse(Get(msg, "m_head"), out role.Head);
                        int.TryParse(Get(msg, "m_race"), out role.Race);
                        int.TryParse(Get(msg, "m_camp"), out role.Camp);
                        m_roles.Add(role);
                        Set(result, "m_errorCode", "0");
                        Set(result, "m_roleID", role.Id.ToString());
                    }
                }
                conn.Send(result);
                if (role != null) conn.Send(RoleList());
            }
            else if (msg is U2GS_RequestDeletePlayer)
            {
                string id = Get(msg, "m_roleID");
                int removed;
                lock (m_roles) removed = m_roles.RemoveAll(r => r.Id.ToString() == id);
                GS2U_DeletePlayerResult result = new GS2U_DeletePlayerResult();
                Set(result, "m_errorCode", removed > 0 ? "0" : "1");
                Set(result, "m_roleID", id);
                conn.Send(result);
                conn.Send(RoleList());
            }
            else if (msg is U2GS_SelPlayerEnterGame)
            {
                string id = Get(msg, "m_roleID");
                Role role;
                lock (m_roles) role = m_roles.Find(r => r.Id.ToString() == id);
                GS2U_SelPlayerResult result = new GS2U_SelPlayerResult();
                Set(result, "m_result", role == null ? "1" : "0");
                if (role == null)
                {
                    conn.Send(result);
                    return;
                }
                // The map first (the role screens keep its id for the loading), then the result,
                // in one write: the client takes both before the loading starts, so the pause the
                // result asks for ends when the loading resumes the messages. The role itself
                // follows once the client has loaded the map (U2GS_EnteredMap): the loaded scene
                // makes it the local player and enters the world.
                Any_ChangeMap change = new Any_ChangeMap();
                Set(change, "m_mapId", role.MapId.ToString());
                Set(change, "m_lineID", "1");
                change.m_x = role.X;
                change.m_y = role.Y;
                // The role's variables come with the result, so the client has them as it enters the map.
                GS2U_VariantInfo variants = new GS2U_VariantInfo();
                lock (role.Variables)
                    foreach (KeyValuePair<int, int> v in role.Variables) variants.m_variantList.Add(new VariantInfo { m_index = v.Key, m_value = v.Value });
                // The server's clock comes with the map change, as the role goes in: the map it
                // loads (its day and night clock) counts from it, and the second time, once the map
                // is entered, lets the timed actions asked for before it start (GameTime.SetCurTime).
                GS2U_SyncServerTime time = new GS2U_SyncServerTime { m_time = (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
                if (EnterGap > 0)
                {
                    conn.Send(change, time);
                    Thread.Sleep(EnterGap);
                    conn.Send(result, variants);
                }
                else conn.Send(change, time, result, variants);
                lock (m_entering) m_entering[conn] = role;
                m_at = To(role.MapId, role.X, role.Y);
                m_homeReturn = null;
                m_player = role;
                m_homeOwner = null;
            }
            else if (msg is U2GS_RequestHomeInfo)
            {
                Role role = FindRole(((U2GS_RequestHomeInfo)msg).m_roleID);
                if (role != null) conn.Send(role.HomeInfo());
            }
            else if (msg is U2GS_CreateHome && m_player != null && m_player.HomeInfo().m_homeID == 0)
            {
                // A home id packs the region (city) from bit 28, a street and a house number.
                U2GS_CreateHome create = (U2GS_CreateHome)msg;
                m_player.Home = new GS2U_HomeInfo { m_ownerID = m_player.Id, m_ownerName = m_player.Name, m_homeLvl = 1, m_homeName = create.m_homeName,
                    m_homeID = ((ulong)create.m_adminAreaID << 28) | (1UL << 16) | (m_player.Id & 0xFFFF) };
                m_player.Furniture = new List<HomeLayoutInfo>();
                conn.Send(m_player.Home);
            }
            else if (msg is Any_UpdateVariant && m_player != null)
            {
                lock (m_player.Variables)
                    foreach (VariantInfo v in ((Any_UpdateVariant)msg).m_updateVariantList) m_player.Variables[v.m_index] = v.m_value;
            }
            else if (msg is U2GS_get_action_point_info)
            {
                // The stamina (action points) a new role has: full, the client's max (setup
                // player_action_point_max, which the config leaves at the client's default, 120); its
                // time counted from year 0, as the client's GameTime.GetCurServeTime reads server times.
                conn.Send(new GS2U_action_point_info { m_value = 120, m_lastUpdateUtcTime = (ulong)DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 62167219200UL });
            }
            else if (msg is U2GS_StopMove)
            {
                m_at.m_x = ((U2GS_StopMove)msg).m_x;
                m_at.m_y = ((U2GS_StopMove)msg).m_y;
            }
            else if (msg is U2GS_RequestMapLineList)
            {
                // Every map has two lines, 1 and 2; the player's own is marked, with the player on it.
                GS2U_MapLineList lines = new GS2U_MapLineList { m_mapID = ((U2GS_RequestMapLineList)msg).m_mapID };
                foreach (uint line in new uint[] { 1, 2 })
                {
                    int here = lines.m_mapID == m_at.m_mapId && line == m_at.m_lineID ? 1 : 0;
                    lines.m_lineList.Add(new MapLineInfo { m_lineID = line, m_inStates = here, m_number = here });
                }
                conn.Send(lines);
            }
            else if (msg is U2GS_RequestEnterMapLine)
            {
                U2GS_RequestEnterMapLine enter = (U2GS_RequestEnterMapLine)msg;
                Any_ChangeMap change = To(enter.m_mapID, m_at.m_x, m_at.m_y);
                change.m_lineID = enter.m_lineID;
                Moved(change);
                conn.Send(change);
            }
            else if (msg is U2GS_EnterHome)
            {
                // A role it keeps enters only a home that role has; any other role's home is let in.
                Role owner = FindRole(((U2GS_EnterHome)msg).m_roleID);
                if (owner != null && owner.HomeInfo().m_homeID == 0)
                {
                    Log("EnterHome refused: role " + owner.Id + " has no home");
                    return;
                }
                m_homeOwner = owner;
                if (m_homeReturn == null) m_homeReturn = To(m_at.m_mapId, m_at.m_x, m_at.m_y);
                Any_ChangeMap home = To(HomeMap, 20f, 20f);
                Moved(home);
                conn.Send(home);
            }
            else if (msg is U2GS_LeaveCopyMap && m_homeReturn != null)
            {
                Moved(m_homeReturn);
                conn.Send(m_homeReturn);
                m_homeReturn = null;
                m_homeOwner = null;
            }
            else if (msg is U2GS_EnteredMap)
            {
                Role role;
                lock (m_entering)
                {
                    if (m_entering.TryGetValue(conn, out role)) m_entering.Remove(conn);
                }
                if (role == null && m_changedMap == HomeMap && m_homeOwner != null)
                {
                    // In a home it keeps: whose home, its info, then its layout.
                    conn.Send(new GS2U_EnterHome { m_ownerID = m_homeOwner.Id }, m_homeOwner.HomeInfo(),
                        new GS2U_SendAllFurniInfo_Sync { m_betweenExampleData = new List<HomeLayoutInfo>(m_homeOwner.Furniture) });
                    return;
                }
                if (role == null)
                {
                    // After a map change sent from the console: the NPCs of that map.
                    GS2U_NpcList placed = MapNpcs(m_changedMap);
                    if (placed != null) conn.Send(placed);
                    return;
                }
                conn.Send(BaseInfo(role));
                // The role's creation time: the recharge screen's first-week pages count from it.
                GS2U_PropSync created = new GS2U_PropSync { m_code = role.Id };
                created.m_props.Add(new PropSyncItem { m_type = (int)RolebaseAttribute.PriProp_RoleCreateTime, m_value = role.Created });
                conn.Send(created);
                conn.Send(BattleProps(role));
                // The server's clock (seconds since 1970): the client's day-bound activities count from it.
                conn.Send(new GS2U_SyncServerTime { m_time = (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds() });
                conn.Send(new GS2U_InitEquip()); // the worn equipment: none yet
                conn.Send(new GS2U_PetAssistInit()); // the pet assist slots: none yet
                // The life skills (fishing, hunting, mining, cooking, making): a new role's, level 1 (lifeskill.tsv's first), exp 0.
                GS2U_InitLifeSkillList skills = new GS2U_InitLifeSkillList();
                for (int type = 1; type <= 5; type++) skills.m_infos.Add(new LifeSkillInfo { m_type = type, m_level = 1 });
                conn.Send(skills);
                // The role's bags (items, equipment, materials, pets, furniture), empty: 30 cells,
                // the first 25 open (the bag's default, bag_default_num).
                foreach (int bag in new[] { 1, 3, 10, 8, 11 })
                    conn.Send(new GS2U_InitItem { m_bagType = bag, m_maxNum = 30, m_openNum = 25 });
                conn.Send(role.HomeInfo()); // the role's home (home id 0: none yet)
                conn.Send(new GS2U_GiftHistory_Sync()); // the gifts given and received: none yet
                conn.Send(new GS2U_AchieveScheduleList()); // the achievements' progress: none yet
                conn.Send(new GS2U_FashionList()); // the fashion pieces owned: none yet
                conn.Send(new GS2U_TaskList()); // the role's tasks: none yet (the client takes a task accepted later only after its list)
                GS2U_NpcList npcs = MapNpcs(role.MapId);
                if (npcs != null) conn.Send(npcs);
                conn.Send(new GS2U_PlayerInitEnd()); // the role's entering data is all sent
            }
        }

        /// <summary>The NPCs the map's editor file places (MapInfo/map{id}_MapInfo.xml beside the
        /// settings), with codes 5001, 5002, ... in their order; null when there are none.</summary>
        private GS2U_NpcList MapNpcs(int mapId)
        {
            string file = Settings.WwwFolder == null ? null : Path.Combine(Path.GetDirectoryName(Settings.WwwFolder), "MapInfo", "map" + mapId + "_MapInfo.xml");
            if (file == null || !File.Exists(file)) return null;
            GS2U_NpcList list = new GS2U_NpcList { m_npc_list = new List<LookInfoNpc>() };
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.Load(file);
            foreach (System.Xml.XmlElement stub in doc.SelectNodes("//Object[component/@valueType='MapElement.NpcStub']"))
            {
                string[] pos = stub.SelectSingleNode("component[@type='Transform']/@value").Value.Split(',');
                list.m_npc_list.Add(new LookInfoNpc
                {
                    m_code = (ulong)(5001 + list.m_npc_list.Count),
                    m_id = int.Parse(stub.SelectSingleNode("component/m_id/@value").Value),
                    m_x = float.Parse(pos[0], System.Globalization.CultureInfo.InvariantCulture),
                    m_y = float.Parse(pos[2], System.Globalization.CultureInfo.InvariantCulture),
                });
            }
            return list.m_npc_list.Count == 0 ? null : list;
        }

        public Role FindRole(ulong id)
        {
            lock (m_roles) return m_roles.Find(r => r.Id == id);
        }

        /// <summary>The names of the roles created so far, in order.</summary>
        public List<string> RoleNames()
        {
            lock (m_roles) return m_roles.ConvertAll(r => r.Name);
        }

        private GS2U_UserPlayerList RoleList()
        {
            GS2U_UserPlayerList list = new GS2U_UserPlayerList();
            lock (m_roles)
            {
                foreach (Role role in m_roles)
                {
                    UserPlayerData data = new UserPlayerData();
                    FillRole(data, role);
                    list.m_info.Add(data);
                }
            }
            return list;
        }

        /// <summary>The local player's entry: the role, full health and a walking speed at its spot.</summary>
        private static GS2U_PlayerBaseInfo BaseInfo(Role role)
        {
            PlayerBaseInfo b = new PlayerBaseInfo();
            FillRole(b, role);
            b.m_code = role.Id;
            b.m_camp = role.Camp;
            b.m_hp = 100;
            b.m_hpPer = 100;
            b.m_mp = 100;
            b.m_maxExp = 100;
            b.m_speed = 5f;
            b.m_x = role.X;
            b.m_y = role.Y;
            b.m_serverName = "Local";
            b.m_myServerName = "Local";
            return new GS2U_PlayerBaseInfo { m_baseInfo = b };
        }

        /// <summary>The role's whole set of battle properties (a starting character's): health,
        /// speed and every career's energy at 100.</summary>
        private static GS2U_AllBattleProp BattleProps(Role role)
        {
            GS2U_AllBattleProp msg = new GS2U_AllBattleProp { m_code = role.Id };
            int[] full = { 135, 151, 152, 153, 154, 155, 156 }; // HP, mana and the careers' max energies
            foreach (int type in full) msg.m_battlePropInfo.Add(new BattlePropInfo { m_type = type, m_value = 100f });
            msg.m_battlePropInfo.Add(new BattlePropInfo { m_type = 143, m_value = 5f }); // move speed
            msg.m_battlePropInfo.Add(new BattlePropInfo { m_type = 144, m_value = 5f }); // run speed
            return msg;
        }

        /// <summary>Copies a role into whichever of the usual role fields the target has.</summary>
        private static void FillRole(object target, Role role)
        {
            Set(target, "m_roleID", role.Id.ToString());
            Set(target, "m_id", role.Id.ToString());
            Set(target, "m_name", role.Name);
            Set(target, "m_career", role.Career.ToString());
            Set(target, "m_sex", role.Sex.ToString());
            Set(target, "m_head", role.Head.ToString());
            Set(target, "m_race", role.Race.ToString());
            Set(target, "m_level", role.Level.ToString());
            Set(target, "m_mapID", role.MapId.ToString());
            Set(target, "m_mapId", role.MapId.ToString());
            Set(target, "m_canRename", "True"); // the role screen's Rename shows for a role that may rename
        }

        private static Any_ChangeMap To(int mapId, float x, float y)
        {
            return new Any_ChangeMap { m_mapId = mapId, m_x = x, m_y = y, m_lineID = 1 };
        }

        /// <summary>Keeps the map, line and spot of a map change sent to the player.</summary>
        private void Moved(Any_ChangeMap change)
        {
            m_changedMap = change.m_mapId;
            m_at = To(change.m_mapId, change.m_x, change.m_y);
            m_at.m_lineID = change.m_lineID;
        }

        /// <summary>Sends a message to every connected game client. A map change to or from a planes map
        /// is made in place (the client reports no U2GS_EnteredMap), so the new map's NPCs go with it.</summary>
        public int Broadcast(BaseMessage msg)
        {
            GS2U_NpcList npcs = null;
            if (msg is Any_ChangeMap)
            {
                Any_ChangeMap change = (Any_ChangeMap)msg;
                if (IsPlanes(m_at.m_mapId) || IsPlanes(change.m_mapId)) npcs = MapNpcs(change.m_mapId);
                Moved(change);
            }
            // A home info about a role it keeps is that role's home from now on.
            if (msg is GS2U_HomeInfo && FindRole(((GS2U_HomeInfo)msg).m_ownerID) != null)
                FindRole(((GS2U_HomeInfo)msg).m_ownerID).Home = (GS2U_HomeInfo)msg;
            List<Connection> clients;
            lock (m_gameClients) clients = new List<Connection>(m_gameClients);
            foreach (Connection c in clients)
            {
                c.Send(msg);
                if (npcs != null) c.Send(npcs);
            }
            return clients.Count;
        }

        /// <summary>Whether the map is a planes map (mapsetting type 2), read from the config.bt beside the
        /// settings unless the game in this process has loaded it.</summary>
        private bool IsPlanes(int mapId)
        {
            Database.ConfigManager config = Database.ConfigManager.GetInstance();
            string file = Settings.WwwFolder == null ? null : Path.Combine(Path.GetDirectoryName(Settings.WwwFolder), "config.bt");
            if (!config.initialized && file != null && File.Exists(file)) config.Initialize(file);
            Database.Cfgmapsetting map = config.initialized ? Database.Cfgmapsetting.Get(mapId) : null;
            return map != null && map.GetMapType() == Database.TMapType.Planes;
        }

        /// <summary>Builds a message from "TypeName m_field=value ...": null with an error when it can't.</summary>
        public static BaseMessage Parse(string line, out string error)
        {
            error = null;
            string[] parts = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            Type type = parts.Length == 0 ? null : typeof(BaseMessage).Assembly.GetType("Network.Messages." + parts[0]);
            if (type == null || !typeof(BaseMessage).IsAssignableFrom(type))
            {
                error = "no message type " + (parts.Length == 0 ? "" : parts[0]);
                return null;
            }
            BaseMessage msg = (BaseMessage)Activator.CreateInstance(type);
            for (int i = 1; i < parts.Length; i++)
            {
                int eq = parts[i].IndexOf('=');
                bool set;
                try { set = eq > 0 && Set(msg, parts[i].Substring(0, eq), parts[i].Substring(eq + 1)); }
                catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException) { set = false; }
                if (!set)
                {
                    error = "bad field " + parts[i];
                    return null;
                }
            }
            return msg;
        }

        /// <summary>Sets a field from text, converting to its type; false when there is no such field. A path
        /// reaches into a struct (m_info.m_id) or a list's item (m_list[0].m_name, or m_list[0] for a list of
        /// plain values; the next index adds one).</summary>
        public static bool Set(object target, string field, string value)
        {
            int dot = field.IndexOf('.'), br = field.IndexOf('[');
            if (dot > 0)
            {
                object inner = Member(target, field.Substring(0, dot));
                return inner != null && Set(inner, field.Substring(dot + 1), value);
            }
            if (br > 0)
            {
                System.Collections.IList list = Member(target, field.Substring(0, br)) as System.Collections.IList;
                int i;
                if (list == null || !int.TryParse(field.Substring(br + 1).TrimEnd(']'), out i) || i > list.Count) return false;
                object item = Value(list.GetType().GetGenericArguments()[0], value);
                if (i == list.Count) list.Add(item);
                else list[i] = item;
                return true;
            }
            FieldInfo f = target.GetType().GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (f == null) return false;
            f.SetValue(target, Value(f.FieldType, value));
            return true;
        }

        /// <summary>Text converted to a plain type.</summary>
        private static object Value(Type t, string value)
        {
            if (t == typeof(string)) return value;
            if (t.IsEnum) return Enum.Parse(t, value);
            if (t == typeof(bool)) return value == "1" || value.ToLowerInvariant() == "true";
            return Convert.ChangeType(value, t, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>The object a path part names (m_info or m_list[2]), made when it is missing.</summary>
        private static object Member(object target, string part)
        {
            int br = part.IndexOf('[');
            FieldInfo f = target.GetType().GetField(br < 0 ? part : part.Substring(0, br), BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (f == null) return null;
            object v = f.GetValue(target);
            if (v == null)
            {
                v = Activator.CreateInstance(f.FieldType);
                f.SetValue(target, v);
            }
            if (br < 0) return v;
            System.Collections.IList list = v as System.Collections.IList;
            int i;
            if (list == null || !int.TryParse(part.Substring(br + 1).TrimEnd(']'), out i) || i > list.Count) return null;
            if (i == list.Count) list.Add(Activator.CreateInstance(f.FieldType.GetGenericArguments()[0]));
            return list[i];
        }

        public static string Get(object target, string field)
        {
            FieldInfo f = target.GetType().GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            object v = f == null ? null : f.GetValue(target);
            return v == null ? "" : Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>A message with its simple fields, for the log.</summary>
        public static string Describe(BaseMessage msg)
        {
            StringBuilder sb = new StringBuilder(msg.GetType().Name);
            foreach (FieldInfo f in msg.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (f.FieldType.IsPrimitive || f.FieldType == typeof(string) || f.FieldType.IsEnum)
                    sb.Append(' ').Append(f.Name).Append('=').Append(f.GetValue(msg));
            }
            return sb.ToString();
        }

        /// <summary>A console line: "file PATH" sends each line of a file, "drop" ends the game
        /// connections (a network drop), "servers NAME,NAME" names the listed servers, anything
        /// else is one message.</summary>
        public void Command(string line)
        {
            if (string.IsNullOrWhiteSpace(line) || line.TrimStart().StartsWith("#")) return;
            if (line.Trim() == "drop")
            {
                List<Connection> clients;
                lock (m_gameClients) clients = new List<Connection>(m_gameClients);
                foreach (Connection c in clients) c.Drop();
                Log("dropped " + clients.Count + " client(s)");
                return;
            }
            if (line.StartsWith("servers "))
            {
                lock (ServerNames)
                {
                    ServerNames.Clear();
                    foreach (string n in line.Substring(8).Split(',')) if (n.Trim().Length > 0) ServerNames.Add(n.Trim());
                }
                Log("server list: " + string.Join(", ", ServerNames));
                return;
            }
            if (line.StartsWith("file "))
            {
                foreach (string l in File.ReadAllLines(line.Substring(5).Trim())) Command(l);
                return;
            }
            string error;
            BaseMessage msg = Parse(line, out error);
            if (msg == null) Log(error);
            else Log("sent to " + Broadcast(msg) + " client(s)");
        }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            string settings = args.Length > 0 ? args[0] : Path.Combine("assets", "settings.txt");
            Server server = new Server(Settings.Load(settings));
            server.Start();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "quit") break;
                server.Command(line);
            }
            if (line == null) Thread.Sleep(Timeout.Infinite);
            server.Stop();
            return 0;
        }
    }
}
