/*
 * Raises the owner's outgoing damage when the target carries any buff whose config id is listed in
 * this buff's config.
 */
using cfg.Game;
using System;
using System.Collections.Generic;
using Buffs = System.Collections.Generic.Dictionary<int,System.Collections.Generic.List<HotUpdateScripts.FightBuff>>;
namespace HotUpdateScripts
{
    /// <summary>
    /// 如果目标身上有中毒效果，则额外受到伤害加成BUFF
    /// </summary>
    class FightPoisonAddDmgBuff : FightBuff
    {
        public override void OnAttackCheck(DpsData dps)
        {

            var count = 0;
            var poisonId = BuffConf.EffectArgu[0];
            // Every value in EffectArgu is matched against the target's buff ids, including the
            // value at index 1 used as the bonus below; the count only decides whether the bonus
            // applies.
            dps.to.Data.BuffStore.ForEach(buff=> {
                if (BuffConf.EffectArgu.Contains(buff.BuffConf.Id))
                {
                    count++;
                }
            });
            if (count == 0) return;
            // Example: EffectNum 3 and EffectArgu[1] 40 append 120.
            var Add = EffectNum * BuffConf.EffectArgu[1];
            dps.finalDmgAdd.AddAppend(Add);
        }
    }
}
