/*
 * Defines the purchase messages: store receipt verification, purchase history, a channel order
 * query and the charge verification that takes its trade number, and a refresh of value-added
 * service data. Verification responses return the updated service data and the product sequence
 * number. BiliUOChargeVerifyRes gets both keys by deriving from ConsumeFromReceiptRes. Requests
 * that override GetDBflag return a fixed constant; the others keep the base behavior.
 */
using System.Collections.Generic;
using System.ComponentModel;
using JsonFx.Json;

namespace DivinaMProtocol.Consume
{
    //Table ConsumeProtocol

    //----------ConsumeFromReceipt----------
    public class ConsumeFromReceiptReq : eGameServerReq
    {
        //商店类型
        [JsonName("a"), DefaultValue(StoreType.TEST)]
        public StoreType type;

        //苹果商品凭证data
        [JsonName("b")]
        public string Receipt;

        //安卓商品凭证signature
        [JsonName("c")]
        public string Signture;

        //价格
        [JsonName("d")]
        public string price;

        /// <summary>
        /// The currency that goes with price; both are sent as strings, not numbers.
        /// </summary>
        [JsonName("e")]
        public string currency;

        /// <summary>
        /// Returns the same constant as BiliUOChargeVerifyReq, so both receipt paths report the
        /// same value.
        /// </summary>
        public override long GetDBflag()
        {
            return 8246337208424L;
        }

        /// <summary>
        /// TEST is 0, which is also the field's C# default.
        /// </summary>
        public enum StoreType : short
        {
            //测试
            TEST=0,

            //苹果商店
            APP_STORE = 1,

            //安卓市场
            ANDROID = 2,
        }
    }

    /// <summary>
    /// productSeq is a long, the same type as DiamondGoodsData.productSeq.
    /// </summary>
    public class ConsumeFromReceiptRes : GameServerRes
    {
        //增值服务面板数据
        [JsonName("a"), DefaultValue((string)null)]
        public DivinaMProtocol.Common.AddedServiceData servicesData;

        //对应的产品id
        [JsonName("b"), DefaultValue(0)]
        public long productSeq;
    }

    //----------GetConsumptionRecord----------
    public class GetConsumptionRecordReq :GameServerReq
    {

    }
    //增值服务购买记录（<productID,时间段,该时间段中购买的数量>）
    public class GetConsumptionRecordRes : GameServerRes
    {
        //productID为“type#id#tmin#tmax”
        //type为购买类型：0购买次数、1通行证
        //id为对应的id
        //tmin为时间段最小值
        //tmax为时间段最大值
        [JsonName("a"), DefaultValue(null)]
        public Dictionary<string, short> dicConsumptionRecord;
    }

    //----------用于bilibili渠道----------
    public class ChargeQueryReq : GameServerReq
    {
        //ios用的productID,对应bilibili控制台along，产品ID填写 android价格*10的整数
        [JsonName("i")]
        public string productID;

        //android用的productPrice,对应bilibili控制台price，产品价格为该购买档位的人民币价格，以分为单位
        [JsonName("p")]
        public int price;
    }

    //返回sdk基础交易号
    public class ChargeQueryRes : GameServerRes
    {
        //生成唯一的transno到RMB数据库的lc_biliuoorder表中记录；
        [JsonName("t")]
        public string trade_no;
    }

    //----------BiliUOChargeVerify----------
    public class BiliUOChargeVerifyReq : GameServerReq
    {
        //sdk产生的唯一的基础交易号
        [JsonName("t")]
        public string trade_no;

        //android支付的calculate_price=the value in ChargeQueryReq=productPrice,以分为单位;
        //ios产品价格为该购买档位的人民币价格
        [JsonName("p")]
        public int price;

        /// <summary>
        /// Only the verify step of the channel flow overrides GetDBflag; ChargeQueryReq keeps the
        /// base value.
        /// </summary>
        public override long GetDBflag()
        {
            return 8246337208424L;
        }
    }

    //返回增值服务信息
    public class BiliUOChargeVerifyRes : ConsumeFromReceiptRes
    {
    }

    //----------UpdateAddedService----------
    public class UpdateAddedServiceReq : GameServerReq
    {

        /// <summary>
        /// The request has no fields of its own; this override is its only member.
        /// </summary>
        public override long GetDBflag()
        {
            return 5497558138944L;
        }
    }

    //返回增值服务信息
    public class UpdateAddedServiceRes : GameServerRes
    {
        //增值服务面板数据
        [JsonName("a"), DefaultValue(null)]
        public DivinaMProtocol.Common.AddedServiceData servicesData;
    }
}
