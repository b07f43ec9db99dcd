/*
 * Component describing a product marker. SetUpSelf fills type, space, channel, ID and the
 * replaceable-selection list in one call, storing the list reference as given (null by default).
 * It leaves preID, itemId, IsWhatType, target, diy and hadUsed untouched.
 */
using UnityEngine;
using System.Collections.Generic;
namespace Oblavel
{
    public class ProductMarkerInfo : MonoBehaviour
    {
        public int ChannelIndex;  //所处门洞Channel
        public TypeMark IsWhatType;
        public int SpaceName;                  //商品的空间类型
        public int TypeName;                   //商品的集合类型
        public int preID = -1;
        public int itemId = -1;
        public List<int> SelectTypes;             //可替换选配product集合
        public int ID;                         //product 储存每个商品ID              
        public object target;
        public bool diy;
        public bool hadUsed = false;      //是否已经被设置目标

        public void SetUpSelf(int typeName, int spaceName, int channel, int id,
            List<int> selectTypes = null)
        {
            TypeName = typeName;
            SpaceName = spaceName;
            ChannelIndex = channel;
            SelectTypes = selectTypes;          //product默认 有可替换商品列表(添加一个List)
            ID = id;                            //商品ID
        }
    }
}
