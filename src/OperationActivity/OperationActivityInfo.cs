/*
 * Plain data holders: OperationActivityInfo pairs a network Business record with its reward items
 * and a validity flag, and Item holds one reward's id and count.
 */
using Database;
using Locale;
using System.Collections.Generic;
using UnityEngine;



namespace OperationActivity
{
    //操作活动信息
    public class OperationActivityInfo
    {
        public Network.Messages.Business business;//由不同的表实例化而来的Business类
        public List<Item> itemList;//用来装Business里面物品信息的
        public bool isValid = true;//是否有效
        public OperationActivityInfo(Network.Messages.Business _business, List<Item> _itemList)
        {
            business = _business;
            itemList = _itemList;
        }
    }


    public class Item
    {
        public int itemId;
        public int itemNum;
        public Item(int _id, int _num)
        {
            itemId = _id;
            itemNum = _num;
        }
    }
}
