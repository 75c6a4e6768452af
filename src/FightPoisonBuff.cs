/*
 * Damages the owner at the start of each round by a share of its maximum HP. The damage goes
 * through the same pipeline as other damage, with the buff's source role credited as attacker.
 */
using cfg.Game;
using System.Collections.Generic;
using Buffs = System.Collections.Generic.Dictionary<int,System.Collections.Generic.List<HotUpdateScripts.FightBuff>>;
namespace HotUpdateScripts
{
    class FightPoisonBuff : FightBuff
    {
        public override void OnRoundStart()
        {
            FightDebug.Log($"{OwnerRole.Data.Rid}中毒buff触发");
            // With a null skill the damage log carries no skill; the effect event below is emitted
            // with the buff itself.
            ExecuteLogic(null);
        }

        public override void ExecuteLogic(ISkill skill)
        {
            // When PreDamageCheck on the owner returns true, the tick deals nothing.
            if (FightDps.PreDamageCheck(OwnerRole)) return;
            DpsData data = new DpsData();
            data.dmgType = 1;
            data.from = FromRole;
            data.to = OwnerRole;
            data.skillLog = skill;
            // Example: max HP 10000, EffectNum 2 and EffectArgu[0] 50 give 10000*2*0.05 = 1000
            // base damage.
            data.baseDmg = OwnerRole.CurrentHealth.CurrMaxHp.Value * EffectNum  * (BuffConf.EffectArgu[0] /1000f);
            FightDps.Exec_AttackDmgBuff(data);
            FightDps.Exec_BeHitDmgBuff(data);
            FightDps.DmgFormulas(data);
            OwnerRole.FightBase.Eventer.OnCalcDmgEffect.Emit(FromRole, OwnerRole, 0, this);
            FightDps.Exec_BeHitReceiveDmgBuff(data);
            OwnerRole.ReceiveDamage(FromRole, data.finalDmg);
            ComModifyHealth cmd = new ComModifyHealth();
            cmd.from = FromRole.Data.Rid;
            cmd.to = OwnerRole.Data.Rid;
            cmd.num = data.finalDmg * (-1);
            cmd.nhp = OwnerRole.CurrentHealth.Value;
            cmd.mhp = OwnerRole.CurrentHealth.MaxValue;
            OwnerRole.FightBase.SendCmd(cmd);
        }

        
    }
}
