/*
 * Deals damage back to an enemy who hits the buff's owner, scaled from the damage of that hit. It
 * registers for HandleDamage events, and CheckTarget keeps only hits from the other side that land
 * on the owner. The return damage runs through the shared damage pipeline with the buff's source
 * role as attacker, and the attacker's new health is then sent.
 */
using cfg.Game;
using System.Collections.Generic;
using Buffs = System.Collections.Generic.Dictionary<int,System.Collections.Generic.List<HotUpdateScripts.FightBuff>>;
namespace HotUpdateScripts
{
    /// <summary>
    /// 夜莺的吻buff，当对方攻击后增加伤害，
    /// </summary>
    class FightNightingaleKissBuff: FightBuff
    {
        protected override void AddEventer()
        {
            Register(FightEventType.HandleDamage, OnDamage);
          
        }

        /// <summary>
        /// checker.From is the attacker, who becomes the target here. Example: a 1000 hit with
        /// EffectNum 2 and EffectArgu[0] 150 gives base damage 1000*2*150/1000 = 300.
        /// </summary>
        void OnDamage(EventChecker checker,ISkill logger)
        {
            var from = checker.From;
            var target = checker.Target;
            if (!CheckTarget(from, target)) return;
            var dmg = checker.DpsValue;
            // When PreDamageCheck on the attacker returns true, nothing is dealt.
            if (FightDps.PreDamageCheck(from)) return;

            var data = new DpsData();
            data.from = FromRole;
            data.to = from;
            data.skillLog = logger;
            data.baseDmg = (dmg * EffectNum * BuffConf.EffectArgu[0]) / 1000f;
            data.dmgType = 1;
            // Same order as the other damage buffs: attack modifiers, hit modifiers, the formula,
            // the effect event, receive modifiers, then the damage is applied.
            FightDps.Exec_AttackDmgBuff(data);
            FightDps.Exec_BeHitDmgBuff(data);
            FightDps.DmgFormulas(data);
            OwnerRole.FightBase.Eventer.OnCalcDmgEffect.Emit(FromRole, from, 0, logger);
            FightDps.Exec_BeHitReceiveDmgBuff(data);
            from.ReceiveDamage(FromRole, data.finalDmg);
            
            var cmd = new ComModifyHealth();
            cmd.from = FromRole.Data.Rid;
            cmd.to = from.Data.Rid;
            cmd.num = data.finalDmg * (-1);
            cmd.nhp = from.CurrentHealth.Value;
            cmd.mhp = from.CurrentHealth.MaxValue;
            OwnerRole.FightBase.SendCmd(cmd);
        }

        bool CheckTarget(FightRole from, FightRole target)
        {
            if (from == null || from.Data.Side == OwnerRole.Data.Side) return false;
            if (target==null || target.Data.Rid != OwnerRole.Data.Rid) return false;
            return true;
        }
    }
}
