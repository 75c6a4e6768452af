/*
 * Ends itself as soon as a HandleDamage event names the owner as target, whoever the attacker is.
 */
using cfg.Game;
using System.Collections.Generic;
using Buffs = System.Collections.Generic.Dictionary<int,System.Collections.Generic.List<HotUpdateScripts.FightBuff>>;
namespace HotUpdateScripts
{
    /// <summary>
    /// 眩晕效果BUFF 用于监听伤害事件 
    /// </summary>
    class FightSleepBuff : FightBuff
    {
        protected override void AddEventer()
        {
            Register(FightEventType.HandleDamage,OnReceiveEvent);
        }
        bool CheckTarget(FightRole from, FightRole target)
        {
            // The attacker is not checked, so damage from any side ends the buff.
            if (target!=null &&  target.Data.Rid == OwnerRole.Data.Rid) return true;
            return false;
        }

        void OnReceiveEvent(EventChecker checker,ISkill logger)
        {
            if (!CheckTarget(checker.From, checker.Target)) return;
            End(logger);
        }
    }
}
