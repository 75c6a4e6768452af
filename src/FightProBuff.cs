/*
 * Changes one role property by a flat amount while active and reverses it on Restore; a nonzero
 * param from Attach replaces the configured value.
 */
using cfg.Game;
using System;
using System.Collections.Generic;
using Buffs = System.Collections.Generic.Dictionary<int,System.Collections.Generic.List<HotUpdateScripts.FightBuff>>;
namespace HotUpdateScripts
{
    /// <summary>
    /// 属性提升
    /// </summary>
    class FightProBuff : FightBuff
    {
        int ProType;
        /// <summary>
        /// Amount last applied, kept so Restore reverses exactly that amount.
        /// </summary>
        float BuffValue;
        bool BufQuaType;
        public FightProBuff(int proType, bool quaType) 
        {
            ProType = proType;
            BufQuaType = quaType;
        }

        public override void OnActivate(float param)
        {
            var dataValue = BuffConf.EffectArgu;
            if (dataValue.Count < 1)
            {
                FightDebug.Error($"buff效果参数配置错误 ID={BuffConf.Id},参数[ 属性值]");
                return;
            }
            // Example: param 0, EffectArgu[0] 300 and EffectNum 2 apply 600; param 50 with
            // EffectNum 2 applies 100.
            var effectValue = param != 0 ? param : dataValue[0];
            BuffValue = effectValue * EffectNum;
            // The flag is inverted when applying and passed as-is in Restore, so the two calls
            // undo each other.
            FightProperty.TrySetValue(OwnerRole, ProType, BuffValue, !BufQuaType);
        }

        protected override void Restore()
        {
            FightProperty.TrySetValue(OwnerRole, ProType, BuffValue, BufQuaType);
            BuffValue = 0;
        }
        /// <summary>
        /// When this is true, Attach sends a health update after creating the buff.
        /// </summary>
        public override bool NeedHpSync() { return ProType == (int)PropertyType.MaxHP || ProType == (int)PropertyType.HP; }
    }
}
