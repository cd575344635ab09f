/*
 * Keeps a developer console's command history and runs typed commands through a Common.XPL
 * interpreter, alongside debug helpers for the active scene. Awake registers the command handlers
 * and restores the history from PlayerPrefs as one '^'-joined string, and OnDestroy writes it back
 * the same way or deletes the key when the history is empty. PushCmd and TryGetCmd share
 * m_cmdRecord, m_curCmdIndex and m_currentText, which together act as a cursor into the history.
 * OnConsoleCommand reloads, loads, runs and unloads the interpreter for each source string. The
 * move-speed helpers and CodeExists look up entities in WorldState.activeScene, and
 * m_debugRoleCode selects an entity other than the local player.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using JsonFx.Json;

[ExecuteInEditMode()]
public class ScriptManager : MonoBehaviour
{
  /// <summary>
  /// Upper bound on stored history entries, enforced by PushCmd.
  /// </summary>
  private const int
    MaxCmdRecord = 32;

  private const string
    ProfileKey = "_GAME_CONSOLE_CMD_RECORDS_";

  /// <summary>
  /// Cursor into m_cmdRecord: -1 while the history is empty, otherwise the index last pushed or
  /// last returned by TryGetCmd.
  /// </summary>
  [HideInInspector]
  public int m_curCmdIndex = -1;
  [HideInInspector]
  public string m_currentText = string.Empty;
  [HideInInspector]
  public LinkedList<string> m_cmdRecord = new LinkedList<string> ();

  static private ScriptManager
    _sharedInstance;

  /// <summary>
  /// Looks up or adds the component on Common.Root.node on first access and caches it until
  /// OnDestroy clears the cache.
  /// </summary>
  public static ScriptManager sharedInstance {
    get {
      if (_sharedInstance == null) {
        _sharedInstance = Common.UnityUtils.RequireComponent<ScriptManager> (
          Common.Root.node);
      }

      return _sharedInstance;
    }
  }

  /// <summary>
  /// Returns the cached field without creating anything, so it is null until sharedInstance has
  /// been read, and null again after OnDestroy.
  /// </summary>
  public static ScriptManager TryGetSharedInstance ()
  {
    return _sharedInstance;
  }

  public delegate KeyValuePair<string, List<Common.XPL.FunctionInfo>> DoInitCmdHook ();

  void Awake ()
  {
    // Handlers are registered only when no interpreter exists yet, so a repeated Awake does not
    // rebuild it.
    if (m_xpl == null) {
      List<Common.XPL.FunctionInfo> listFunc = new List<Common.XPL.FunctionInfo> ();
      listFunc.Add (new Common.XPL.FunctionInfo ("echo", _Echo));
      listFunc.Add (new Common.XPL.FunctionInfo ("gm", _GM));
      listFunc.Add (new Common.XPL.FunctionInfo ("setmd", _SetPlayerModel));
      listFunc.Add (new Common.XPL.FunctionInfo ("showprops", _ShowPlayerProps));
      listFunc.Add (new Common.XPL.FunctionInfo ("showbuff", _ShowPlayerBuf));
      listFunc.Add (new Common.XPL.FunctionInfo ("help", _ShowHelp));

      m_xpl = new Common.XPL (listFunc, true, null);
    }

    string la = PlayerPrefs.GetString (ProfileKey);
    // OnDestroy leaves a trailing '^', so empty pieces are skipped: "a^b^" splits into "a", "b"
    // and "", and only two entries are kept.
    if (!string.IsNullOrEmpty (la)) {
      string[] lb = la.Split (new char[]{ '^' });
      Array.ForEach<string> (lb, 
        delegate(string s) {
          if (!string.IsNullOrEmpty (s))
            m_cmdRecord.AddLast (s);
        }
      );

      // After a restore, the cursor and the current text both point at the newest entry.
      m_curCmdIndex = m_cmdRecord.Count - 1;
      m_currentText = TryGetCmd (m_curCmdIndex);
    }
  }

  void OnDestroy ()
  {
    // Clearing the static cache makes the next sharedInstance access resolve the component again.
    _sharedInstance = null;

    // Each entry is followed by '^'; an empty history removes the key instead of storing an empty
    // string.
    if (m_cmdRecord.Count > 0) {
      var sb = Common.StringUtils.newStringBuilder;
      for (LinkedListNode<string> n = m_cmdRecord.First; n != null; n = n.Next) {
        sb.Append (n.Value);
        sb.Append ('^');
      }
      PlayerPrefs.SetString (ProfileKey, sb.ToString ());
    } else {
      PlayerPrefs.DeleteKey (ProfileKey);
    }
  }

  void Start ()
  {}


  public void EmitMemWarning ()
  {
    Game.Sig.System.emit_MemoryWarning ();
  }

  /// <summary>
  /// True when there is anything for ResetRecord to clear, either stored history or pending text.
  /// </summary>
  public bool Resetable ()
  {
    if (m_cmdRecord.Count > 0)
      return true;

    if (!string.IsNullOrEmpty (m_currentText))
      return true;

    return false;
  }

  public void ResetRecord ()
  {
    m_cmdRecord.Clear ();
    m_curCmdIndex = -1;
    m_currentText = string.Empty;
  }

  public delegate void RepaintAction ();

  public event RepaintAction WantRepaint;

  /// <summary>
  /// The Conditional attributes drop calls to this method unless DEBUG or UNITY_EDITOR is defined.
  /// </summary>
  [System.Diagnostics.Conditional("DEBUG"), System.Diagnostics.Conditional("UNITY_EDITOR")]
  void EditorRepaint ()
  {
    if (WantRepaint != null)
      WantRepaint ();
  }

  /// <summary>
  /// Zero means the local player is targeted; the speed helpers reset a code whose entity no longer
  /// exists back to zero.
  /// </summary>
  uint m_debugRoleCode;

  public void SetDebugRoleCode (uint code)
  {
    m_debugRoleCode = code;
  }

  public uint GetDebugRoleCode ()
  {
    return m_debugRoleCode;
  }

  public void DumpVFX ()
  {

    if (Singleton<UniScene.VFXManager>.Instance != null)
      Singleton<UniScene.VFXManager>.Instance.Dump ();

  }

  public bool CodeExists (uint code)
  {
    // Code 0 is reported as existing without a scene lookup; with no active scene, any other code
    // returns false.
    if (code == 0)
      return true;

    PelnoTra.Scene scene = WorldState.activeScene;
    if (scene != null) {
      UniScene.Entity entity = scene.Find<UniScene.Entity> (code);
      return entity != null;
    }

    return false;
  }

  /// <summary>
  /// When a mounted player has a system pet, the pet's scale is changed instead of the player's.
  /// Without a scene or entity, nothing is changed.
  /// </summary>
  public void SetPlayerModelMoveAnimScale (float scale)
  {
    PelnoTra.Scene scene = WorldState.activeScene;
    if (scene != null) {
      UniScene.Entity player = scene.GetLocalPlayer ();
      if (m_debugRoleCode != 0) {
        player = scene.Find<UniScene.Entity> (m_debugRoleCode);
        if (player == null) {
          m_debugRoleCode = 0;
          player = scene.GetLocalPlayer ();
        }
      }
      if (player != null) {
        if (player is PelnoTra.Player) {
          PelnoTra.Player p = player as PelnoTra.Player;
          if (p.mounted) {
            PelnoTra.Pet pet = p.FindSystemPet ();
            if (pet != null) {
              pet.moveSpeedScale = scale;
              return;
            }
          }          
        } 

        player.moveSpeedScale = scale;
      }
    }
  }

  /// <summary>
  /// Resolves the target the same way as the setter, and returns 1 when there is no scene or
  /// entity.
  /// </summary>
  public float GetPlayerModelMoveAnimScale ()
  {
    float ret = 1;
    PelnoTra.Scene scene = WorldState.activeScene;
    if (scene != null) {
      UniScene.Entity player = scene.GetLocalPlayer ();
      if (m_debugRoleCode != 0) {
        player = scene.Find<UniScene.Entity> (m_debugRoleCode);
        if (player == null) {
          m_debugRoleCode = 0;
          player = scene.GetLocalPlayer ();
        }
      }
      if (player != null) {
        ret = player.moveSpeedScale;
        
        if (player is PelnoTra.Player) {
          PelnoTra.Player p = player as PelnoTra.Player;
          if (p.mounted) {
            PelnoTra.Pet pet = p.FindSystemPet ();
            if (pet != null) {
              ret = pet.moveSpeedScale;
            }
          }          
        } 
      }
    }

    return ret;
  }

  /// <summary>
  /// Trims the command, ignores null or blank input, and moves an existing duplicate to the end.
  /// Example: for [a, b, c], pushing " a " gives [b, c, a] with the cursor at 2.
  /// </summary>
  public void PushCmd (string cmd)
  {
    if (cmd != null) {
      cmd = cmd.Trim ();
      if (string.IsNullOrEmpty (cmd))
        return;

      for (LinkedListNode<string> node = m_cmdRecord.First; node != null; node = node.Next) {
        if (node.Value == cmd) {
          m_cmdRecord.Remove (node);
          break;
        }
      }

      // When the history is full and the cursor sits on the newest entry, the oldest entry is
      // dropped before appending, so the list does not grow past MaxCmdRecord in that case.
      // Example: with 32 records and the cursor at index 31, the count stays at 32 after the push.
      if (m_cmdRecord.Count >= MaxCmdRecord && (m_curCmdIndex == m_cmdRecord.Count - 1)) {
        m_cmdRecord.RemoveFirst ();
      }

      m_cmdRecord.AddLast (cmd);
      // This second cap covers the case where the cursor was not on the newest entry, so the
      // earlier removal was skipped.
      if (m_cmdRecord.Count > MaxCmdRecord) {
        m_cmdRecord.RemoveFirst ();
      }
      m_curCmdIndex = m_cmdRecord.Count - 1;
      m_currentText = m_cmdRecord.Last.Value;
    }
  }

  /// <summary>
  /// Moves the cursor as a side effect. An out-of-range index, such as -1 or Count, clamps to the
  /// newest entry. Returns an empty string when there is no history.
  /// </summary>
  public string TryGetCmd (int index)
  {        
    if (m_cmdRecord.Count > 0) {
      if (index >= 0 && index < m_cmdRecord.Count) {
        m_curCmdIndex = index;
        return m_cmdRecord.ElementAt (index);
      } else {
        m_curCmdIndex = m_cmdRecord.Count - 1;
        return m_cmdRecord.Last.Value;
      }
    } else {
      return string.Empty;
    }
  }

  #region console command

  private Common.XPL m_xpl = null;

  private static Common.XPL.Status _Echo (Common.XPL ctx)
  {
    string txt = ctx.PopText ();
    if (!string.IsNullOrEmpty (txt)) {
    }
    return Common.XPL.Status.OK;
  }

  /// <summary>
  /// The trimmed text is passed to ChatManager.SystemMsg only while the networker reports a
  /// connection.
  /// </summary>
  private static Common.XPL.Status _GM (Common.XPL ctx)
  {
    string gm = ctx.PopText ();
    if (!string.IsNullOrEmpty (gm)) {
      gm = gm.Trim ();
      Network.Networker networker = Network.Networker.sharedInstance;
      if (networker.isConnected)
        Singleton<ChatManager>.Instance.SystemMsg (gm);
    }

    return Common.XPL.Status.OK;
  }

  /// <summary>
  /// The final Trim removes the trailing newline left by the last AppendLine.
  /// </summary>
  public string ShowHelp ()
  {
    var sb = Common.StringUtils.newStringBuilder;

    sb.AppendLine ("help -- show all supported commands");
    sb.AppendLine ("luaf filePath -- run a lua file under LuaRoot");
    sb.AppendLine ("luas/lua source -- run a lua source code");
    sb.AppendLine ("echo -- print test");
    sb.AppendLine ("gm command -- run GM command");
    sb.AppendLine ("setmd id [type] -- replace player's model with type: m = monster, p = pet, n = npc, mount, player_n");
    sb.AppendLine ("showprops [code] -- show object's all properties");
    sb.AppendLine ("showbuff [code] -- show object's all buffers");

    return sb.ToString ().Trim ();
  }

  private Common.XPL.Status _ShowHelp (Common.XPL ctx)
  {
    ShowHelp ();

    return Common.XPL.Status.OK;
  }

  /// <summary>
  /// Reads an integer id and an optional type, then builds a prefab path from the lowercased type.
  /// For id 3: "n" gives "Prefab/role/npc/n_3", "Player_1" gives "Prefab/role/player_1/player_1_3",
  /// and any other type, including empty, "m" or "p", gives "Prefab/role/monster/m_3".
  /// </summary>
  private Common.XPL.Status _SetPlayerModel (Common.XPL ctx)
  {
    int mid = 0;
    ctx.PopInteger (ref mid);

    string type = string.Empty;
    ctx.SkipMeaningless ();
    ctx.PopString (out type);

    if (mid != 0) {
      PelnoTra.Scene scene = WorldState.activeScene;
      if (scene != null) {
        PelnoTra.LocalPlayer player = scene.GetLocalPlayer ();
        if (player != null) {
          string path = string.Empty;
          type = type.ToLower ();
          switch (type) {
          case "n":
            path = "Prefab/role/npc/n_" + mid;
            break;
          case "mount":
            path = "Prefab/role/mount/mount_" + mid;
            break;
          default:
            if (type.StartsWith ("player")) {
              path = string.Format ("Prefab/role/{0}/{1}_{2}", type, type, mid);
            } else {
              path = "Prefab/role/monster/m_" + mid;
            }
            break;
          }
        }
      }
    }

    return Common.XPL.Status.OK;
  }

  /// <summary>
  /// Code 0, or no code given, targets the local player; otherwise FindEntity is used. Only
  /// entities that are Characters have a buff cache to dump, and the dump is split into lines on
  /// '\n'.
  /// </summary>
  private Common.XPL.Status _ShowPlayerBuf (Common.XPL ctx)
  {
    uint code = 0;
    ctx.PopUnsigned (out code);

    PelnoTra.Scene scene = WorldState.activeScene;
    if (scene != null) {
      UniScene.Entity entity = null;
      if (code == 0)
        entity = scene.GetLocalPlayer ();
      else
        entity = scene.FindEntity (code);

      if (entity != null) {
        var c = entity as PelnoTra.Character;
        if (c != null) {
          var dump = c.buffCache.Dump ();
          if (!string.IsNullOrEmpty (dump)) {
            string[] lines = dump.Split ('\n');
            System.Array.ForEach<string> (lines, 
              delegate(string s) {
              }
            );
          }
        }
      }
    }

    return Common.XPL.Status.OK;
  }

  /// <summary>
  /// Same target rule as the buff handler, but any Entity qualifies because the props dump is read
  /// from the base type.
  /// </summary>
  private Common.XPL.Status _ShowPlayerProps (Common.XPL ctx)
  {
    uint code = 0;
    ctx.PopUnsigned (out code);

    PelnoTra.Scene scene = WorldState.activeScene;
    if (scene != null) {
      UniScene.Entity entity = null;
      if (code == 0)
        entity = scene.GetLocalPlayer ();
      else
        entity = scene.FindEntity (code);

      if (entity != null) {
        var dump = entity.props.Dump ();
        if (!string.IsNullOrEmpty (dump)) {
          string[] lines = dump.Split ('\n');
          System.Array.ForEach<string> (lines, 
            delegate(string s) {
            }
          );
        }
      }
    }

    return Common.XPL.Status.OK;
  }

  /// <summary>
  /// The interpreter is reset and loaded fresh for each call, then unloaded after Run. Nothing
  /// happens for empty source or before Awake has created the interpreter.
  /// </summary>
  public void OnConsoleCommand (string source)
  {
    if (m_xpl != null && !string.IsNullOrEmpty (source)) {
      m_xpl.Reload ();
      m_xpl.Load (source);
      Common.XPL.Status ret = m_xpl.Run ();

      m_xpl.Unload ();
    }
  }

  #endregion console command

}
