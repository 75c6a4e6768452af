/*
 * On critical hits, adds a flat amount to the critical damage bonus rather than to the final
 * damage bonus.
 */
using cfg.Game;
using System.Collections.Generic;
using Buffs = System.Collections.Generic.Dictionary<int,System.Collections.Generic.List<HotUpdateScripts.FightBuff>>;
namespace HotUpdateScripts
{
    /// <summary>
    /// 只有暴击才增加伤害的BUFF
    /// </summary>
    class FightTigerRoarBuff : FightBuff
    {
        public override void OnAttackCheck(DpsData dps)
        {
            if (dps.modifyType != (int)ModifyHpType.CriCal) return;
            // Example: EffectNum 1 and EffectArgu[0] 200 append 200.
            var add = EffectNum * BuffConf.EffectArgu[0];
            dps.CriCalDmgAdd.AddAppend(add);
        }
    }
}
