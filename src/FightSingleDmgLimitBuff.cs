/*
 * Caps how much a single hit can deal to the owner at a share of the owner's maximum HP.
 */
using cfg.Game;
using System;
using System.Collections.Generic;
using Buffs = System.Collections.Generic.Dictionary<int,System.Collections.Generic.List<HotUpdateScripts.FightBuff>>;
namespace HotUpdateScripts
{
    /// <summary>
    /// 单次伤害上限
    /// </summary>
    class FightSingleDmgLimitBuff : FightBuff
    {
        public override void OnBeHitCheck(DpsData dps)
        {
            // Example: EffectArgu[0] 300, EffectNum 1 and max HP 10000 give a cap of 3000.
            var dmg = (BuffConf.EffectArgu[0] * EffectNum / 1000f) * OwnerRole.CurrentHealth.MaxValue;
            // An existing positive cap from another buff can only be lowered, so the strictest cap
            // wins.
            if (dps.MaxDmg > 0)
            {
                dps.MaxDmg = Math.Min(dmg, dps.MaxDmg);
            }
            else dps.MaxDmg = dmg;

        }
    }
}
