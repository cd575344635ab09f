/*
 * Drives a looping game clock for the main UI and switches scene lightmaps and skybox between day
 * and night. Real time is folded into a 12-hour game day made from 8 real hours. A tick counter
 * registered on the first scene entry calls SlotCalculatSunAndMoonPos each interval; that method
 * updates the time label, clouds and hour hand and, when the span changes, starts a switch. A
 * switch loads the other lightmap set asynchronously, hands it to a LightMapsMerge component on
 * the scene camera and starts a three-second sky transition. OnEnterScenePre is expected to run
 * before OnEnterSceneDayNight so the open time and any fixed span are set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Database;
using Common;
using PelnoTra;
using UnityEngine;

namespace DayNightSwitch
{
    public class DayNightManager : Singleton<DayNightManager>
    {
        #region --文档不存在的，初始化的时候赋值--
        /// <summary>
        /// Base date for secondsToTime; only its TimeOfDay is read, so the date part never appears.
        /// </summary>
        private System.DateTime m_orgTime = new System.DateTime(1970, 1, 1);
        private bool m_isFirstIn = true;
        /// <summary>
        /// Seconds between clock ticks: the config value "day_night_interval" when nonzero, else
        /// 60; a fractional config value is truncated by the ulong cast.
        /// </summary>
        public ulong TimeInterval
        {
            get
            {
                float configInterval = Cfgglobalsetup.GetFloat("day_night_interval");
                if (configInterval != 0)
                {
                    return (ulong)configInterval;
                }
                return _TimeInterval;
            }
        }
        /// <summary>
        /// Config value "day_night" when nonzero, else 10800.
        /// </summary>
        public float TimeRatio
        {
            get
            {
                float configRatio = Cfgglobalsetup.GetFloat("day_night");
                if (configRatio != 0)
                {
                    return configRatio;
                }
                return _TimeRatio;
            }
        }
        /// <summary>
        /// Points on a horizontal path at y = -5 from x = -80 to 80; InitializeTimeSpan takes the
        /// spans' moon start and end points from these.
        /// </summary>
        private Vector3 StartPos = new Vector3(-80, -5, 0);
        private Vector3 OneQuarter = new Vector3(-40, -5, 0);
        private Vector3 MidPos = Vector3.zero;
        private Vector3 ThreeQuarter = new Vector3(40, -5, 0);
        private Vector3 EndPos = new Vector3(80, -5, 0);
        #endregion

        private MainPanel m_mainPanel;
        private GameObject m_hourPoint;
        /// <summary>
        /// Number of alternate lightmap files probed per map, numbered 0 to 3.
        /// </summary>
        const int MAX_LITMAP = 4;
        const float HourOfSeconds = 3600f;
        /// <summary>
        /// 12小时 = 43200 / 8h for 28800s
        /// </summary>
        public const float _TimeRatio = 10800f;
        public const ulong _TimeInterval = 60UL;
        private const int ChangeTimeNum = 2;
        private const string Day = "day";
        private const string Night = "night";
        private const string Dusk = "dusk";
        private const string Morning = "moring";
        private const string skyStr = "sky";

        /// <summary>
        /// Looked up lazily and cached; a null result is looked up again on the next access.
        /// </summary>
        public MainPanel MMainPanel
        {
            get
            {
                if (m_mainPanel == null)
                {
                    m_mainPanel = UIManager.Instance.FindUISceneByType<MainPanel>();
                }
                return m_mainPanel;
            }
        }

        //是否要重新找Sun，Moon GameObject
        private bool m_needFindSunMoon = true;
        private GameObject m_sun;
        /// <summary>
        /// The sun, moon, cloud and hour-hand getters each find their object under the main panel's
        /// day/night widget on first use; FindGameObjects refreshes the first four after a return
        /// from login.
        /// </summary>
        public GameObject Sun
        {
            get
            {
                if (m_sun == null)
                {
                    m_sun = MMainPanel.m_dayNight.transform.Find("BackPanel/Background/Sun").gameObject;
                }
                return m_sun;
            }
        }

        private GameObject m_moon;
        public GameObject Moon
        {
            get
            {
                if (m_moon == null)
                {
                    m_moon = MMainPanel.m_dayNight.transform.Find("BackPanel/Background/Moon").gameObject;
                }
                return m_moon;
            }
        }

        private GameObject m_clound1;

        public GameObject Clound1
        {
            get
            {
                if (m_clound1 == null)
                {
                    m_clound1 = MMainPanel.m_dayNight.transform.Find("BackPanel/Background/Cloud1").gameObject;
                }
                return m_clound1;
            }
        }

        private GameObject m_clound2;
        public GameObject Clound2
        {
            get
            {
                if (m_clound2 == null)
                {
                    m_clound2 = MMainPanel.m_dayNight.transform.Find("BackPanel/Background/Cloud2").gameObject;
                }
                return m_clound2;
            }
        }
        public GameObject HourPoint
        {
            get
            {
                if (m_hourPoint == null)
                {
                    m_hourPoint = MMainPanel.m_dayNight.transform.Find("BackPanel/Background/hour").gameObject;
                }
                return m_hourPoint;
            }
        }

        //是否在切换地图，切换地图停止日夜变化
        private bool m_isChangeMap = false;
        /// <summary>
        /// Set true on quit to login and false again in OnEnterScenePre; while true, BeginSwitch
        /// returns early, tick-driven switches are skipped and both sky coroutines stop.
        /// </summary>
        public bool IsChangeMap
        {
            get
            {
                return m_isChangeMap; 
            }
            set
            {
                m_isChangeMap = value;
            }
        }

        /// <summary>
        /// State before the next switch: BeginSwitch loads the night maps when true and the
        /// LightmapFar maps when false, and ChangeSky transitions away from this state.
        /// </summary>
        private bool m_isDuringDay;
        public bool IsDuringDay
        {
            get
            {
                return m_isDuringDay;
            }

            set
            {
                m_isDuringDay = value;
            }
        }

        private string m_currMapName;
        public string CurrMapName
        {
            get
            {
                return m_currMapName;
            }

            set
            {
                m_currMapName = value;
            }
        }

        /// <summary>
        /// 当前的时间段的设置
        /// </summary>
        private List<TimeSpanType> m_lstTimeSpan = new List<TimeSpanType>();

        //固定的时间段，不为空时不随时间切换
        private TimeSpanType m_fixedTimeSpan;

        /// <summary>
        /// 需要循环播放，所以把初始化整合到一起来了
        /// 0 - 06 Day
        /// 06 - 12 Night
        /// </summary>
        private void InitializeTimeSpan()
        {

            // Builds two half-open spans of 6 game hours: i = 0 gives [0, 21600) and i = 1 gives
            // [21600, 43200), together covering every value ConvertRealToGameTime returns.
            for (int i = 0; i < 2; i++)
            {
                int startTime = i * 06 * 3600;
                int endTime = (i + 1) * 06 * 3600;
                TimeSpanType morningTime = new TimeSpanType(startTime, endTime);
                m_lstTimeSpan.Add(morningTime);//Morning
            }

            // Span 0 is typed Day and span 1 Night, with m_isDayLightMap false and true
            // respectively; IsDay and the switch logic read these flags, not the type.
            m_lstTimeSpan[0].m_timeType = TimeType.Day;
            m_lstTimeSpan[0].SetMoonPos(MidPos, ThreeQuarter);
            m_lstTimeSpan[0].m_backSpriteName = Day;
            m_lstTimeSpan[0].m_isDayLightMap = false;

            m_lstTimeSpan[1].m_timeType = TimeType.Night;
            m_lstTimeSpan[1].SetMoonPos(ThreeQuarter, EndPos);
            m_lstTimeSpan[1].m_backSpriteName = Night;
            m_lstTimeSpan[1].m_isDayLightMap = true;
        }

        /// <summary>
        /// Subscribes the tick, scene-entry and quit handlers, builds the span list and clears any
        /// fixed span; Uninitialize removes the same three handlers.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            Game.Sig.Time.slot_TimeInterval += SlotCalculatSunAndMoonPos;
            Game.Sig.scene.slot_EnterScene += OnEnterSceneDayNight;
            Game.Sig.scene.slot_QuitToLogin += OnQuitToLogin;
            ulong time = TimeInterval;
            // Lowers the global tick wait to this interval when the interval is smaller, otherwise
            // leaves it unchanged.
            if (time < GameTime.waitTickTime)
            {
                GameTime.waitTickTime = time;
            }

            InitializeTimeSpan();
            m_fixedTimeSpan = null;
            m_isChangeTexture = true;
        }

        public override void Uninitialize()
        {
            base.Uninitialize();
            Game.Sig.Time.slot_TimeInterval -= SlotCalculatSunAndMoonPos;
            Game.Sig.scene.slot_EnterScene -= OnEnterSceneDayNight;
            Game.Sig.scene.slot_QuitToLogin -= OnQuitToLogin;
        }

        LightMapsMerge m_lmMerge;
        /// <summary>
        /// Starts loading the opposite lightmap set for the current map; returns early during a map
        /// change or when file 0 of that set does not exist.
        /// </summary>
        public void BeginSwitch()
        {
            if (m_isChangeMap)
            {
                return;
            }

            string path = string.Empty;
            // Twice the scene's lightmap count: the first half holds the current lightmaps and the
            // second half the loaded ones, so 2 scene lightmaps give an array of 4 with loaded
            // files at slots 2 and 3.
            Texture2D[] lightMaps = new Texture2D[UnityEngine.LightmapSettings.lightmaps.Length * 2];
            if (m_isDuringDay)//天亮
            {
                path = string.Format("LightMaps/{0}/nightmapFar-0", m_currMapName);
                if (!ResourcesUtils.ExistAsset(path, AssetsUtils.m_extExr))
                {
                    return;
                }
                LoadLightMaps(lightMaps, "LightMaps/{0}/nightmapFar-{1}");
            }
            else
            {
                path = string.Format("LightMaps/{0}/LightmapFar-0", m_currMapName);
                if (!ResourcesUtils.ExistAsset(path, AssetsUtils.m_extExr))
                {
                    return;
                }
                LoadLightMaps(lightMaps, "LightMaps/{0}/LightmapFar-{1}");
            }
        }

        private bool IsLightMap(string lmName)
        {
            return lmName.Contains("Light");
        }

        /// <summary>
        /// 开始日夜切换
        /// </summary>
        void RequireDayNightSwitch(List<Texture2D> lightMaps)
        {
            // Expects a list laid out as by LoadLightMaps, with the current maps in the first half
            // and new ones in the second.
            if (lightMaps == null || lightMaps.Count == 0)
            {
                return;
            }

            LightmapData[] datas = UnityEngine.LightmapSettings.lightmaps;
            if (datas != null && datas.Length > 0 && lightMaps != null && lightMaps.Count > 0)
            {
                bool isMerged = false;
                // Merging goes ahead only when the list's first entry and the scene's first
                // lightmap agree on whether their names contain "Light".
                if (lightMaps[0] != null && datas[0] != null
                    && (IsLightMap(lightMaps[0].name)== IsLightMap(datas[0].lightmapLight.name)))
                {
                    Scene scene = WorldState.activeScene;
                    if ( scene != null && scene.camera != null && scene.camera.gameObject != null &&!IsChangeMap)
                    {
                        // isMerged is set as soon as a usable camera is found; a LightMapsMerge
                        // component is added and started only when the camera has none, and the
                        // sky transition then begins from the current state.
                        isMerged = true;
                        LightMapsMerge lmMerge = scene.camera.gameObject.GetComponent< LightMapsMerge>();
                        if (lmMerge == null)
                        {
                            m_lmMerge = scene.camera.gameObject.AddComponent<LightMapsMerge>();
                            if (m_lmMerge != null)
                            {
                                m_lmMerge.m_lightMaps = lightMaps;
                                m_lmMerge.BeginChange((LightMapsMerge.PerformanceSetting)Singleton<GameSettingData>.Instance.mobileDetailSettingLevel);
                                ChangeSky(m_isDuringDay);
                            }
                        }
                    }
                }

                if (!isMerged)
                {
                    // Without a merge the loaded half is unloaded; Count / 2 equals the scene
                    // lightmap count because the list was sized at twice that.
                    for (int i = lightMaps.Count / 2; i < lightMaps.Count; i++)
                    {
                        Texture2D texture = lightMaps[i];
                        lightMaps[i] = null;
                        Resources.UnloadAsset(texture);
                    }
                }
            }
        }

        /// <summary>
        /// 加载LightMaps
        /// </summary>
        /// <param name="lightMaps"></param>
        /// <param name="lightPahtGen"></param>
        void LoadLightMaps(Texture2D[] lightMaps, string lightPahtGen)
        {
            LightmapData[] lightData = UnityEngine.LightmapSettings.lightmaps;
            for (int k = 0; k < lightData.Length; k++)
            {
                lightMaps[k] = lightData[k].lightmapLight;
            }

            List<string> pathList = new List<string>();
            // Probes files 0 to 3 and keeps only those that exist, so later files move down: if
            // only files 0 and 2 exist, file 2 fills the second loaded slot.
            for (int i = 0; i < MAX_LITMAP; i++)
            {
                string path = string.Format(lightPahtGen, m_currMapName, i);
                if (ResourcesUtils.ExistAsset(path, AssetsUtils.m_extExr))
                {
                    pathList.Add(path);
                }
            }

            int amount = pathList.Count;
            for (int i = 0; i < pathList.Count; i++)
            {
                // Copies the loop index for the callback, which would otherwise see the loop
                // variable's final value.
                int tempIndex = i;
                ResourcesUtils.AsyncLoadAndCallbackWithAsset<Texture2D>(pathList[i], delegate (UnityEngine.Object asset, AssetBundle bundle)
                 {
                     Texture2D texture = asset as Texture2D;
                     // Places each loaded file after the current lightmaps; files that would fall
                     // past the array are dropped.
                     int nIndex = tempIndex + lightData.Length;
                     if (texture != null && nIndex < lightMaps.Length)
                     {
                         lightMaps[nIndex] = texture;
                     }

                     // Counts finished loads; only the callback that brings the count to zero goes
                     // on, so the switch starts once, after the last load.
                     amount--;
                     if (amount > 0)
                     {
                         return;
                     }

                     Scene scene = WorldState.activeScene;
                     // With no active scene camera the result is cached and applied by
                     // OnEnterSceneDayNight on the next scene entry.
                     if (scene == null || scene .camera== null)
                     {
                         m_needDelay = true;
                         m_lstCachedLightMap = new List<Texture2D>(lightMaps);
                         return;
                     }

                     RequireDayNightSwitch(new List<Texture2D>(lightMaps));
                 });
            }
        }

        /// <summary>
        /// 将客户端真实时间转换成游戏时间
        /// </summary>
        /// <param name="realTime">客户端真实时间</param>
        /// <returns>游戏时间</returns>
        ulong ConvertRealToGameTime(ulong realTime)
        {
            // Folds real seconds into an 8-hour block and stretches it by 1.5, so 8 real hours
            // make 12 game hours in [0, 43200). Example: 30000 % 86400 = 30000, % 28800 = 1200,
            // times 1.5 = 1800.
            return ((ulong)((realTime % 86400UL) % 28800UL * 1.5));
        }

        /// <summary>
        /// 把秒数转为日期时间分钟格式的字符串
        /// </summary>
        /// <returns>The to time.</returns>
        /// <param name="seconds">Seconds.</param>
        string secondsToTime(double seconds)
        {
            // Formats as HH:mm by cutting the time-of-day text to five characters: 1800 gives
            // "00:30", 43199 gives "11:59".
            return m_orgTime.AddSeconds(seconds).TimeOfDay.ToString().Substring(0, 5);
        }


        UILabel m_TimeLabel;
        /// <summary>
        /// 改变游戏时间的值
        /// </summary>
        /// <returns></returns>
        void ChangeGameTimeLabel(string str)
        {
            // The label is found once and cached for later calls.
            if (m_TimeLabel == null)
            {
                MainPanel mPanel = UIManager.Instance.FindUISceneByType<MainPanel>();
                ActivityPanel activityPanel = (mPanel == null) ? null : mPanel.m_activity;
                m_TimeLabel = activityPanel.GetTimeLabel();
            }
     
            if (m_TimeLabel != null)
            {
                m_TimeLabel.text = str;
            }
        }

        /// <summary>
        /// Re-fetches the sun, moon and cloud objects from the current main panel; the flag is
        /// cleared even when no panel is found.
        /// </summary>
        void FindGameObjects()
        {
            MainPanel panel = UIManager.Instance.FindUISceneByType<MainPanel>();
            if (panel != null)
            {
                GameObject backObject = panel.m_dayNight;
                m_moon = backObject.transform.Find("BackPanel/Background/Moon").gameObject;
                m_sun = backObject.transform.Find("BackPanel/Background/Sun").gameObject;

                m_clound1 = backObject.transform.Find("BackPanel/Background/Cloud1").gameObject;
                m_clound2 = backObject.transform.Find("BackPanel/Background/Cloud2").gameObject;
            }
            m_needFindSunMoon = false;
        }

        //记录进入地图游戏时间最初时间
        public ulong OpenTime { get { return m_openTime; } }
        private ulong m_openTime;
        /// <summary>
        /// Resets per-scene state: records the open time, ends map-change mode, starts from the day
        /// state and clears the current span so the first tick cannot trigger a switch.
        /// </summary>
        public void OnEnterScenePre(int mapId)
        {
            m_openTime = GameTime.GetCurTime;//一旦客户端重连，会再次调用改Slot，到时候需要重新显示日夜场景需要重置时间
            IsChangeMap = false;
            m_fixedTimeSpan = null;
            m_isChangeTexture = true;
            m_isDuringDay = true;
            m_currentTimeSpan = null;
            Database.Cfgmapsetting mapInfo = Database.Cfgmapsetting.Get(mapId);
            if(mapInfo != null)
            {
                bool bGuildGrab = Database.MapUtil.MapIsGuildGrab(mapInfo);
                // Guild-grab maps with a daynight value above zero get a fixed span and no
                // lightmap swaps: the night value fixes span 1, any other positive value fixes
                // span 0.
                if(bGuildGrab && mapInfo.daynight > 0)
                {
                    m_isChangeTexture = false;
                    if(mapInfo.daynight == (int)GuildConstant.E_GuildMapDayOrNight.E_GMDN_NIGHT)
                    {
                        m_fixedTimeSpan = m_lstTimeSpan[1];
                    }
                    else
                    {
                        m_fixedTimeSpan = m_lstTimeSpan[0];
                    }
                }
            }
        }

        private void OnEnterSceneDayNight(int mapId)
        {
            // Ends a merge left running from the previous scene.
            if(m_lmMerge != null)
            {
                m_lmMerge.EndMerge();
            }
            if (m_needFindSunMoon)
            {
                FindGameObjects();
            }

            // The tick counter is registered only once per manager lifetime.
            if (m_isFirstIn)
            {
                //准确地方
                ulong curTime = GameTime.GetCurTime;
                ulong interval = TimeInterval;
                // First tick falls on the next multiple of the interval: curTime 125 with interval
                // 60 gives 60 - 5 + 125 = 180.
                ulong maxInterval = interval - curTime % interval + curTime;
                TimeIntervalConter conter = new TimeIntervalConter(maxInterval, interval);
                GameTime.lstInterCounter.Add(conter);
                // The hash code identifies this counter so SlotCalculatSunAndMoonPos ignores ticks
                // from other counters.
                m_counterHashCode = conter.GetHashCode();
                m_isFirstIn = false;
            }

            // Lightmaps cached while the camera was missing are applied, or unloaded, when a new
            // scene is entered.
            if (m_needDelay)
            {
                List<Texture2D> cachedLightMaps = m_lstCachedLightMap;
                m_lstCachedLightMap = null;
                m_needDelay = false;
                RequireDayNightSwitch(cachedLightMaps);
            }

            // Refreshes the clock at once from the open time set in OnEnterScenePre instead of
            // waiting for the next tick.
            SlotCalculatSunAndMoonPos(m_counterHashCode, m_openTime);
        }

        /// <summary>
        /// 根据现在时间去查找当前是哪个部分
        /// </summary>
        /// <returns>The time span by time.</returns>
        /// <param name="time">Time.</param>
        private TimeSpanType FindTimeSpanTypeByTime(int time)
        {
            TimeSpanType result = null;

            // Returns the first span whose half-open range holds the time, or null when none does.
            for (int i = 0; i < m_lstTimeSpan.Count; i++)
            {
                result = m_lstTimeSpan[i].FindSpanByTime(time);
                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }

        TimeSpanType m_currentTimeSpan = null;
        private int m_counterHashCode = 0;
        private bool m_needDelay = false;
        bool m_isChangeTexture = true;
        private List<Texture2D> m_lstCachedLightMap;
        /// <summary>
        /// 计算太阳和月亮的路线
        /// </summary>
        private void SlotCalculatSunAndMoonPos(int hashCode, ulong time)
        {
            // Only ticks from the counter registered in OnEnterSceneDayNight are handled.
            if (hashCode == m_counterHashCode)
            {
                float gameTime = (int)ConvertRealToGameTime(time);
                string gameTimeStr = secondsToTime(gameTime);



                TimeSpanType newTimeSpanType = FindTimeSpanTypeByTime((int)gameTime);

                //如果发生了切换，先作日夜切换
                if (m_currentTimeSpan != null && m_currentTimeSpan != newTimeSpanType && !IsChangeMap)
                {
                    if (newTimeSpanType.m_needChangeDayNight)
                    {
                        if (m_isChangeTexture)
                        {
                            // BeginSwitch runs before m_isDuringDay changes because it picks the
                            // lightmap set from the old state; the flag then takes the new span's
                            // value, or the fixed span's when one is set.
                            BeginSwitch();
                        }
                        m_isDuringDay = newTimeSpanType.m_isDayLightMap;

                        //采用固定样式 设置固定策略
                        if (m_fixedTimeSpan != null)
                        {
                            m_isDuringDay = m_fixedTimeSpan.m_isDayLightMap;
                        }
                    }
                }
                m_currentTimeSpan = newTimeSpanType;

                if (MMainPanel != null)
                {
                    ChangeGameTimeLabel(gameTimeStr);

                    // Clouds show only during a Day-typed span.
                    bool isCanMove = (m_currentTimeSpan.m_timeType == TimeType.Day);
                    Clound1.SetActive(isCanMove);
                    Clound2.SetActive(isCanMove);

                    #region 相对旋转时针的位置

                    // Each whole game hour turns the hand 30 degrees: gameTime 25200 gives 7 * 30
                    // = 210.
                    float angleZ = (int)(gameTime / HourOfSeconds) * 30;
                    HourPoint.transform.eulerAngles = new Vector3(0, 180, angleZ);

                    #endregion
                }
            }
        }

        /// <summary>
        /// Answers from the fixed span first, then the current span, and only otherwise converts
        /// the given time, or the open time when 0 is passed; returns false when no span matches.
        /// </summary>
        public bool IsDay(ulong time = 0)
        {
            if (m_fixedTimeSpan != null)
            {
                return m_fixedTimeSpan.m_isDayLightMap;
            }
            else if (m_currentTimeSpan != null)
            {
                return m_currentTimeSpan.m_isDayLightMap;
            }else
            {
                if (time == 0)
                {
                    time = m_openTime;
                }
                ulong gameTime = ConvertRealToGameTime(time);
                TimeSpanType timeSpan = FindTimeSpanTypeByTime((int)gameTime);
                if (timeSpan != null)
                {
                    return timeSpan.m_isDayLightMap;
                }
                else
                {
                    ULogFile.sharedInstance.LogError("Can't Find TimeSpanType~!");
                }
            }
            return false;
        }

        //退出游戏，重新查找场景内的子控件
        public void OnQuitToLogin()
        {
            m_needFindSunMoon = true;
            IsChangeMap = true;
        }

        private Transform m_sky;
        private Material m_skyMat;

        /// <summary>
        /// 显示天空盒，区分是不是双纹理
        /// </summary>
        /// <param name="isDay">If set to <c>true</c> is day.</param>
        public void SetSkyBox(bool isDay)
        {
            // Sets the sky straight to the day or night look with no fade: a one-texture sky gets
            // the SkyDayNightPar tint, a two-texture sky gets _LerpPra 0 for day or 1 for night.
            TemplateFunForDifferentSkyBox(isDay, (_isDay) => {
                if (m_skyMat != null)
                {
                    SkyDayNightPar par = m_sky.GetComponent<SkyDayNightPar>();
                    if (par != null && _isDay)
                    {
                        m_skyMat.SetVector("_TintColor", par.Day);
                    }
                    if (par != null && !_isDay)
                    {
                        m_skyMat.SetVector("_TintColor", par.Night);
                    }
                }           
            }, (_isDay) => {
                if (m_skyMat != null)
                {
                    float targetLerp = (_isDay ? 0.0f : 1.0f);
                    m_skyMat.SetFloat("_LerpPra", targetLerp);
                }
            });
        }

        //天空盒分为两纹理与单纹理不同的表现方式
        public void TemplateFunForDifferentSkyBox(bool isDay, Action<bool> OneTexAct, Action<bool> TwoTexAct)
        {
            // Finds the sky on every call and caches its transform and material for the
            // coroutines; nothing runs when it is absent, and shaders named with SkyboxTwoTex take
            // the two-texture action.
            m_sky = Common.UnityUtils.Find("SceneRoot/sky/sky");
            if (m_sky != null)
            {
                MeshRenderer meshRenderer = m_sky.GetComponent<MeshRenderer>();
                m_skyMat = meshRenderer.material;
                if (m_skyMat.shader.name.Contains("SkyboxTwoTex"))
                {
                    TwoTexAct(isDay);
                }
                else
                {
                    OneTexAct(isDay);
                }
            }
        }

        public void ChangeSky(bool isDay)
        {
            TemplateFunForDifferentSkyBox(isDay, (_isDay) => {
                BeginChangeSameTexture(_isDay);
            }, (_isDay) =>
            {
                Common.Root.coro.StartCoroutine(ChangeDifferentTexture(_isDay));
            });
        }

        private bool IsUseSameSkyTexture(Material dayRen, Material nightRen)
        {
            return dayRen.mainTexture.name == nightRen.mainTexture.name;
        }

        private void BeginChangeSameTexture(bool isDay)
        {
            // With isDay true the tint fades from par.Day to par.Night and the Night object is
            // shown at the end; with false it runs the other way. The pair is passed as (target,
            // from) and lands in ChangeSameTexture's (from, to).
            SkyDayNightPar par = m_sky.GetComponent<SkyDayNightPar>();
            if (par != null)
            {
                Vector4 target;
                Vector4 from;
                bool isDayAfterChange;
                if (isDay)
                {
                    target = par.Day;
                    from = par.Night;
                    isDayAfterChange = false;
                }
                else
                {
                    target = par.Night;
                    from = par.Day;
                    isDayAfterChange = true;
                }

                Common.Root.coro.StartCoroutine(ChangeSameTexture(target, from, isDayAfterChange));
            }
        }

        IEnumerator ChangeDifferentTexture(bool isDay)
        {
            float currTime = 0f;
            // Fades _LerpPra over 3 seconds, from 0 toward 1 when isDay is true and from 1 toward
            // 0 otherwise; a map change stops it where it is.
            while (currTime <= 3.0f)
            {
                if (Singleton < DayNightManager>.Instance.IsChangeMap)
                {
                    break;
                }

                currTime += Time.deltaTime;
                float lerpPra;

                if (isDay)
                {
                    lerpPra = Mathf.Clamp01(Mathf.Lerp(0.0f, 1.0f, currTime / 3.0f));
                }
                else
                {
                    lerpPra = Mathf.Clamp01(Mathf.Lerp(1.0f, 0.0f, currTime / 3.0f));
                }
                m_skyMat.SetFloat("_LerpPra", lerpPra);
                yield return new WaitForEndOfFrame();
            }
        }

        IEnumerator ChangeSameTexture(Vector4 from, Vector4 to, bool isDayAfterChange)
        {
            float currTime = 0f;
            bool isBreak = false;
            // The Day/Night object swap happens only when the 3-second tint fade runs to the end,
            // not when a map change breaks it off.
            while (currTime <= 3.0f)
            {
                if (Singleton<DayNightManager>.Instance.IsChangeMap)
                {
                    isBreak = true;
                    break;
                }

                currTime += Time.deltaTime;
                Vector4 lerpPra = Vector4.Lerp( from, to, currTime / 3.0f);
                m_skyMat.SetVector("_TintColor", lerpPra);
                yield return new WaitForEndOfFrame();
            }

            if (!isBreak)
            {
                Transform day = m_sky.transform.parent.FindChild("Day");
                Transform night = m_sky.transform.parent.FindChild("Night");
                if (isDayAfterChange)
                {
                    day.SetGameObjectActive(true);
                    night.SetGameObjectActive(false);
                }
                else
                {
                    day.SetGameObjectActive(false);
                    night.SetGameObjectActive(true);
                }
            }
        }
    }
}
