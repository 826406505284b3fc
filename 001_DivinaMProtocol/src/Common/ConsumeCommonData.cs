/*
 * Holds the data shapes for purchases: a price notice that adds nothing to its NotifyInfo<int>
 * base, a diamond product record and a value-added service record. Each field is mapped by a
 * JsonFx JsonName attribute to a short key. Both sides must agree on these key letters, not the
 * field names. The product record uses "z" for its sequence number and "a" to "g" for the rest.
 */
using System;
using System.ComponentModel;
using JsonFx.Json;

namespace DivinaMProtocol.Common
{
    //价格
    [Serializable]
    public class GoodsPrice
        : NotifyInfo<int>
    {
    }

    //钻石商品信息
    [Serializable]
    public class DiamondGoodsData
    {
        //全局Seri
        [JsonName("z")]
        public long productSeq;

        //商品ID
        [JsonName("a")]
        public string productID;

        //购买数量
        [JsonName("b")]
        public int cunsumeNum;

        //赠送数量
        [JsonName("c")]
        public int freeNum;

        //人民币(单位：分)
        [JsonName("d")]
        public int price;

        //见consumeType
        [JsonName("e")]
        public byte productType;

        //附加购买类型
        [JsonName("f")]
        public byte addedProductType;

        //附加购买类型，每次限购数量
        [JsonName("g")]
        public byte addedProductLimitOnce;

        /// <summary>
        /// The total units the buyer receives, worked out on each read. For example, 60 bought plus
        /// 6 free gives 66.
        /// </summary>
        public int currentNum
        {
            get
            {
                return freeNum + cunsumeNum;
            }
        }
    }

    //增值服务信息
    [Serializable]
    public class AddedServiceData
    {
        //数据库自动增长键值
        [JsonName("a"), DefaultValue(0)]
        public int Serial;

        //服务ID
        [JsonName("b"), DefaultValue(0)]
        public Int16 ID;

        //购买时间
        [JsonName("c"), DefaultValue(0)]
        public int PurchaseTime;

        //过期时间
        [JsonName("d"), DefaultValue(0)]
        public int ExpireTime;

        //是否领取今天物品
        [JsonName("e"), DefaultValue(0)]
        public int Retrieve;
    }
}
