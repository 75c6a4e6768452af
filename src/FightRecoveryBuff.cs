/*
 * Heals the owner at the start of each round by a share of its maximum HP through the healing
 * pipeline, then sends the new health.
 */
using cfg.Game;
using System.Collections.Generic;
using Buffs = System.Collections.Generic.Dictionary<int,System.Collections.Generic.List<HotUpdateScripts.FightBuff>>;
namespace HotUpdateScripts
{
    /// <summary>
    /// 复苏BUFF
    /// </summary>
    class FightRecoveryBuff : FightBuff
    {
        public override void OnRoundStart()
        {
            FightDebug.Log($"{OwnerRole.Data.Rid}复苏buff触发");
            // When PreTreCheck returns true, no healing happens.
            if (FightDps.PreTreCheck(OwnerRole)) return;
            TreData data = new TreData();
            data.from = FromRole;
            data.to = OwnerRole;
            data.skillLog = null;
            // Example: max HP 8000 with EffectArgu[0] 50 gives 400 base healing; the stack count
            // is not used.
            data.baseTre = OwnerRole.CurrentHealth.CurrMaxHp.Value *  (BuffConf.EffectArgu[0] / 1000f);
            // The heal bonus is worked out first, then the attack and be-hit healing modifiers,
            // and the formula produces finalTre.
            FightDps.CalculateTreAdd(data);
            FightDps.Exec_AttackTreBuff(data);
            FightDps.Exec_BeHitTreBuff(data);
            FightDps.TreFormulas(data);
            OwnerRole.ReceiveCure(FromRole, data.finalTre);
            ComModifyHealth cmd = new ComModifyHealth();
            cmd.from = FromRole.Data.Rid;
            cmd.to = OwnerRole.Data.Rid;
            cmd.num = data.finalTre;
            cmd.nhp = OwnerRole.CurrentHealth.Value;
            cmd.mhp = OwnerRole.CurrentHealth.MaxValue;
            OwnerRole.FightBase.SendCmd(cmd);
        }
    }
}
