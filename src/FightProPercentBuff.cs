/*
 * Changes one role property by a per-mille amount from the config times the stack count and
 * reverses it on Restore; the param passed to Activate is ignored.
 */
using cfg.Game;
using System;
using System.Collections.Generic;
using Buffs = System.Collections.Generic.Dictionary<int,System.Collections.Generic.List<HotUpdateScripts.FightBuff>>;
namespace HotUpdateScripts
{
    /// <summary>
    /// 属性提升千分比提升
    /// </summary>
    class FightProPercentBuff : FightBuff
    {
        int ProType;
        float BuffValue;
        bool BufQuaType;
        public FightProPercentBuff(int proType, bool quaType) 
        {
            ProType = proType;
            BufQuaType = quaType;
        }

        public override void OnActivate(float param)
        {
            var dataValue = BuffConf.EffectArgu;
            if (dataValue.Count < 1)
            {
                FightDebug.Error($"buff效果参数配置错误 ID={BuffConf.Id},参数[千分比]");
                return;
            }
            var paramValue = dataValue[0];
            // Example: EffectArgu[0] 150 with EffectNum 2 gives 0.15*2 = 0.3.
            var effectValue = paramValue / 1000f;
            BuffValue = effectValue * EffectNum;
            FightDebug.Log($"ProType ={ProType },BuffValue = {BuffValue}");
            // The flag is inverted when applying and passed as-is in Restore, so the two calls
            // undo each other.
            FightProperty.TrySetValue(OwnerRole, ProType, BuffValue, !BufQuaType);
        }

        protected override void Restore()
        {
            FightProperty.TrySetValue(OwnerRole, ProType, BuffValue, BufQuaType);
            BuffValue = 0;
        }
        public override bool NeedHpSync() { return ProType == (int)PropertyType.MaxHP || ProType == (int)PropertyType.HP; }
    }
}
