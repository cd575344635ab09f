/*
 * Shows a list of server-defined exchange offers for one activity category inside the welfare
 * panel and lets the player redeem them. Setting type loads that category's entries from
 * WelfareManager and builds one row per entry from the first row under List/Grid, recording each
 * row by exchange ID in m_items. A click on a row's Exchange button sends the entry's ID to the
 * server. The acknowledgement handler then raises the local exchanged count, redraws that row,
 * shows a prompt and plays a success effect. The acknowledgement binding is created in Awake and
 * disposed in OnDestroy.
 */
using UnityEngine;
using Welfare;
using Network.Messages;
using Network;
using Locale;
using Common;
using UICommon;
using System.Collections.Generic;
using System;
using Goods;
using Database;

public class OperatorActivity : MonoBehaviour
{
  /// <summary>
  /// Values match the m_exchangeType numbers the server sends; SetupItem draws a reward only for
  /// Item and Gold, so a Custom entry leaves the row's Money and Reward nodes untouched.
  /// </summary>
  enum TExType
  {
    None = -1,
    // 物品
    Item = 1,
    // 从财富
    Gold = 2,
    // 自定义
    Custom = 3,
  }
  TExType m_type = TExType.None;
  const string KEffectPrefab = "VFX/ui/vfx_25_47";
  /// <summary>
  /// Maps exchange ID to its row so an acknowledgement can redraw just that row; it is cleared on
  /// each SetInfo before the rows are rebuilt.
  /// </summary>
  Dictionary<uint, Transform> m_items = new Dictionary<uint, Transform>();
  /// <summary>
  /// Entries for the current type as returned by WelfareManager; OnNetMessage edits their exchanged
  /// counts in place.
  /// </summary>
  List<GS2U_OperateAct_Exchange> m_data;
  /// <summary>
  /// Single success-effect instance, created on first use by PlayEffect and moved between parents
  /// rather than re-created.
  /// </summary>
  Transform m_effect;
  NetMessageReg m_msgReg;

  void Awake()
  {
    m_msgReg = new NetMessageReg(
       NetMessageReg.Bind<GS2U_OperateExchangeAck>(OnNetMessage)
    );
  }

  void Start()
  {
    // The callback looks the component up again through the open WelfarePanel by type index rather
    // than using this. If no panel or component is found when the texture arrives, the texture is
    // unloaded; otherwise it is set on TextureBg and registered with the panel through
    // AddDynaUsedTextures.
    TextureLoader.AsyncLoadTexture("Textures/UI/QianDao_bak", (retObject) =>
     {
       Welfare.WelfarePanel _panel = UIManager.Instance.FindUISceneByType<Welfare.WelfarePanel>();
       OperatorActivity _item = _panel == null ? null : _panel.GetScript<OperatorActivity>((int)m_type);
       Texture2D _texure = retObject as Texture2D;
       if (_item != null)
       {
         UITexture _textureBg = _item.transform.FindChild("TextureBg").GetComponent<UITexture>();
         if (_textureBg != null && _texure != null)
         {
           _textureBg.mainTexture = _texure;
         }
         _panel.AddDynaUsedTextures(_texure);
       }
       else
       {
         TextureLoader.UnloadTexture(ref _texure);
       }
     });
  }

  void OnDestroy()
  {
    if (m_msgReg != null)
    {
      m_msgReg.Dispose();
      m_msgReg = null;
    }
  }

  void OnNetMessage(GS2U_OperateExchangeAck msg)
  {
    // A null message or no loaded data yields no match, so nothing is updated and no success
    // prompt shows.
    var _item = m_data == null || msg == null ? null : m_data.Find((GS2U_OperateAct_Exchange dt) =>
    {
      return dt.m_exchangeID == msg.m_exchangeID;
    });
    if (_item != null)
    {
      // The count only advances while below the maximum: 4/5 becomes 5/5 and the row grays out. An
      // ack at 5/5 leaves the row as it is but still shows the prompt and effect.
      if (_item.m_roleExchangedNum < _item.m_roleMaxExchangeNum)
      {
        _item.m_roleExchangedNum++;
        SetupCur(m_items[_item.m_exchangeID], _item);
      }
      OnExchangeSuccess();
    }
  }

  /// <summary>
  /// Writes the exchanged/max counter and enables the Exchange button only while exchanged &lt;
  /// max. With 2 and 5 the label reads 2/5 in white and clicks work; at 5/5 the collider is off, so
  /// clicks are ignored, and the sprite and labels turn gray.
  /// </summary>
  void SetupCur(Transform parent, GS2U_OperateAct_Exchange data)
  {
    UILabel _cur = parent.FindChild("Cur").GetComponent<UILabel>();
    _cur.text = string.Format("{0}/{1}", data.m_roleExchangedNum, data.m_roleMaxExchangeNum);
    bool _enabled = data.m_roleMaxExchangeNum > data.m_roleExchangedNum;

    Transform _button = parent.FindChild("Exchange");
    UILabel _buttonCur = _button.FindChild("Cur").GetComponent<UILabel>();
    UISprite _buttonSpr = _button.GetComponent<UISprite>();
    BoxCollider _buttonCollider = _button.GetComponent<BoxCollider>();
    _buttonCollider.enabled = _enabled;
    _buttonSpr.color = _enabled ? Color.white : Color.gray;
    _cur.color = _enabled ? Color.white : Color.gray;
    if (_buttonCur != null)
    {
      _buttonCur.color = _enabled ? Color.white : Color.gray;
    }
  }

  /// <summary>
  /// Exposes the category as an int. Assigning it rebuilds the whole list, and the same value is
  /// what Start passes to GetScript to find this component in the panel.
  /// </summary>
  public int type
  {
    get
    {
      return (int)m_type;
    }
    set
    {
      SetInfo((TExType)value);
    }
  }

  void SetInfo(TExType type)
  {
    m_type = type;
    m_items.Clear();
    // A null result makes SetupUI return early, leaving the rows as they were while m_items is
    // already empty.
    m_data = Singleton<WelfareManager>.Instance.GetOptActsInfo((int)type);
    SetupUI();
  }

  void SetupUI()
  {
    if (m_data == null) return;

    Transform _scrollView = transform.FindChild("List");
    Transform _grid = transform.FindChild("List/Grid");
    // Every existing row is hidden first so rows left from a longer earlier list do not stay
    // visible.
    for (int i = 0; i < _grid.childCount; i++)
    {
      _grid.GetChild(i).gameObject.SetActive(false);
    }
    for (int i = 0; i < m_data.Count; i++)
    {
      Transform _parent = null;
      if (i < _grid.childCount)
      {
        _parent = _grid.GetChild(i);
      }
      else
      {
        // Extra rows are cloned from the first child, so List/Grid must keep at least one row as a
        // template.
        _parent = NGUITools.AddChild(_grid.gameObject, _grid.GetChild(0).gameObject).transform;
      }
      _parent.gameObject.SetActive(true);
      // Dictionary.Add throws on a repeated key, so exchange IDs in the list must be unique.
      m_items.Add(m_data[i].m_exchangeID, _parent);
      SetupItem(_parent, m_data[i]);
    }
    UIGrid _gridObj = _grid.GetComponent<UIGrid>();
    if (_gridObj)
    {
      _gridObj.repositionNow = true;
    }
    UIScrollView _scrollViewObj = _scrollView.GetComponent<UIScrollView>();
    if (_scrollViewObj)
    {
      _scrollViewObj.ResetPosition();
    }
  }

  void SetupItem(Transform parent, GS2U_OperateAct_Exchange data)
  {
    if (data == null || parent == null) return;
    // Title, Desc and Time are looked up on this component's root, not on the row, so every
    // SetupItem call overwrites them and after SetupUI they show the last entry's text.
    UILabel _title = transform.FindChild("Title").GetComponent<UILabel>();
    _title.text = data.m_name;

    UILabel _content = transform.FindChild("Desc").GetComponent<UILabel>();
    _content.text = TextManager.GetText_S(TextDef.opt_activity_content) + data.m_content;

    Transform _button = parent.FindChild("Exchange");
    // The entry is stored on the listener so OnClickExchange can recover it from the clicked
    // button.
    UIEventListener _uiEvent = UIEventListener.Get(_button.gameObject);
    _uiEvent.parameter = data;
    _uiEvent.onClick = OnClickExchange;

    UIButtonColor _uiButton = _button.GetComponent<UIButtonColor>();
    // Turning off NGUI's button color tint keeps hover and press states from replacing the white
    // or gray that SetupCur assigns.
    _uiButton.enabled = false;

    SetupCur(parent, data);

    System.DateTime _baseTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
    // Times are seconds since the Unix epoch; seconds times 1000 times 10000 gives 100-nanosecond
    // ticks, so 86400 adds 864,000,000,000 ticks, one day after the base. No time zone conversion
    // is applied.
    System.DateTime _start = new System.DateTime(_baseTime.Ticks + data.m_startTime * 1000L * 10000L);
    System.DateTime _end = new System.DateTime(_baseTime.Ticks + data.m_endTime * 1000L * 10000L);
    UILabel _time = transform.FindChild("Time").GetComponent<UILabel>();
    _time.text = TextManager.GetText_S(TextDef.opt_activity_reward_time) + GameTime.GetTimeYMDHM(_start) + "--" + GameTime.GetTimeYMDHM(_end);

    // Required items pass isTip, which turns a count red when the player holds fewer than needed.
    Transform _require = parent.FindChild("List/Grid");
    if (_require != null)
    {
      for (int i = 0; i < data.m_requireList.Count; i++)
      {
        SetupGrid(_require, i, data.m_requireList[i].m_itemID, data.m_requireList[i].m_itemNum, false, true);
      }
      UIGrid _gridObj = _require.GetComponent<UIGrid>();
      UIScrollView _scrollViewObj = _require.parent.GetComponent<UIScrollView>();
      if (_gridObj)
      {
        _gridObj.repositionNow = true;
      }
      if (_scrollViewObj)
      {
        _scrollViewObj.ResetPosition();
      }
    }

    Transform _goodsContainer = parent.FindChild("Reward/Grid");
    Transform _money = parent.FindChild("Money");
    // An Item reward shows one GoodGrid, using m_exchangeArg as the item ID and m_exchangeNum as
    // the amount.
    if (data.m_exchangeType == (int)TExType.Item)
    {
      if (_money)
      {
        _money.gameObject.SetActive(false);
      }
      if (_goodsContainer != null)
      {
        _goodsContainer.gameObject.SetActive(true);
        SetupGrid(_goodsContainer, 0, data.m_exchangeArg, data.m_exchangeNum, false, false);
        UIGrid _gridObj = _goodsContainer.GetComponent<UIGrid>();
        if (_gridObj)
        {
          _gridObj.repositionNow = true;
        }
        UIScrollView _scrollViewObj = _goodsContainer.parent.GetComponent<UIScrollView>();
        if (_scrollViewObj)
        {
          _scrollViewObj.ResetPosition();
        }
      }
    }
    else if (data.m_exchangeType == (int)TExType.Gold)
    {
      if (_goodsContainer)
      {
        _goodsContainer.gameObject.SetActive(false);
      }
      if (_money != null)
      {
        _money.gameObject.SetActive(true);
        Transform _sprite = _money.FindChild("Item");
        // For Gold, m_exchangeArg is a WealthType value mapped to the item ID whose icon and tips
        // stand for that currency; the amount shows as x followed by m_exchangeNum, e.g. x500.
        int id = ItemSet.GetWealthyItemId((WealthType)data.m_exchangeArg);
        Database.Cfgitem _config = Database.Cfgitem.GetFromDict(id);
        UISprite _spriteObj = _sprite == null ? null : _sprite.GetComponent<UISprite>();
        if (_spriteObj)
        {
          UICommon.UIResourPath.SetAllIcon(ResourceType.Item, _spriteObj, _config.iconPath.ToString());
          UIEventListener.Get(_sprite.gameObject).onClick = (_go) => Singleton<UICommon.BaseTips>.Instance.TipsPanelShow(id, _go);
        }

        Transform _num = _money.FindChild("Num");
        UILabel _numLabel = _num == null ? null : _num.GetComponent<UILabel>();
        if (_numLabel)
        {
          _numLabel.text = "x" + data.m_exchangeNum;
        }
      }
    }
  }

  /// <summary>
  /// Fills the slot at idx with item id and amount param. It reuses the existing child at that
  /// index, or creates a GoodGrid, parents it with an identity local transform and gives it the
  /// parent's layer. Returns false only when parent is null.
  /// </summary>
  bool SetupGrid(Transform parent, int idx, int id, int param, bool effect, bool isTip)
  {
    if (parent == null)
    {
      return false;
    }
    Database.Cfgitem _config = Database.Cfgitem.GetFromDict(id);
    GoodGrid _grid = null;
    if (parent.childCount > idx)
    {
      _grid = parent.GetChild(idx).GetComponent<GoodGrid>();
      _grid.Set(_config, param);
      _grid.gameObject.name = id.ToString();
    }
    else
    {
      _grid = GoodGrid.Create(_config, param);
      _grid.gameObject.name = id.ToString();
      Transform gridTrans = _grid.transform;
      gridTrans.parent = parent.transform;
      gridTrans.localPosition = Vector3.zero;
      gridTrans.localRotation = Quaternion.identity;
      gridTrans.localScale = Vector3.one;

      _grid.gameObject.layer = parent.gameObject.layer;
    }
    _grid.SetNumber(param.ToString(), Color.white);
    _grid.SetEffect(effect ? "UI/Skin/ItemEffect" : "");

    if (isTip)
    {
      int _have = Singleton<BackpackInfoManager>.Instance.GetItemCountInBag(id);
      // The default bag lookup runs first, and only if it finds none is Item_Location_Bag queried
      // with -1. When param exceeds the result, e.g. 3 needed and 2 held, the number turns red.
      _have = _have > 0 ? _have : Singleton<BackpackInfoManager>.Instance.GetItemCountInBag(id, ContainerType.Item_Location_Bag, -1);
      if (param > _have)
      {
        _grid.SetNumber(param.ToString(), Color.red);
      }
    }
    return true;
  }

  /// <summary>
  /// Only sends the request; the local count changes when the server's acknowledgement reaches
  /// OnNetMessage.
  /// </summary>
  void OnClickExchange(GameObject go)
  {
    UIEventListener _button = go == null ? null : go.GetComponent<UIEventListener>();
    GS2U_OperateAct_Exchange _act = _button == null ? null : (_button.parameter as GS2U_OperateAct_Exchange);
    if (_act != null)
    {
      U2GS_OperateExchange msg = new U2GS_OperateExchange();
      msg.m_exchangeID = _act.m_exchangeID;
      Networker.Instance.SendMessage(msg);
    }
  }

  void OnExchangeSuccess()
  {
    string _text = TextManager.GetText_S(TextDef.operator_act_exchage_succ);
    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, _text);
    // The effect attaches to an Exchange child of this component's root, not to the clicked row's
    // button.
    Transform _exchangBtn = transform.FindChild("Exchange");
    PlayEffect(_exchangBtn);
  }
  /// <summary>
  /// Starts loading the effect prefab the first time. If the load callback runs after this method
  /// returns, m_effect is still null below and nothing plays on that call; later calls reuse the
  /// instance.
  /// </summary>
  void PlayEffect(Transform parent)
  {
    if (m_effect == null)
    {
      Res.ResManager.Instance.LoadAsset(KEffectPrefab, (go, retPath, arr) =>
      {
        // The null check keeps several pending loads from creating more than one instance.
        if (go != null && m_effect == null)
        {
          m_effect = (Instantiate(go) as GameObject).transform;
          m_effect.name = "effect";
          Common.UnityUtils.SetLayerRecursively(m_effect, gameObject.layer, true);
        }
      });
    }
    if (m_effect != null)
    {
      // Reparenting moves the single instance to the new parent and resets it before every
      // particle system under it is restarted.
      m_effect.parent = parent;
      m_effect.localPosition = Vector3.zero;
      m_effect.localScale = Vector3.one;
      m_effect.gameObject.SetActive(true);
      var ps = m_effect.GetComponentsInChildren<ParticleSystem>();
      foreach (var item in ps)
      {
        item.Play();
      }
    }
  }
}
