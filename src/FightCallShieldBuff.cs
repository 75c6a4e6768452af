/*
 * Holds two buffs. On activation FightCallShieldBuff only replaces its shield value with a fresh
 * zero FixedNumeric. FightChainBuff acts on every damage calculation in which an enemy of the
 * owner hits another role. If that role and the owner both carry a chain-tag buff from the same
 * applier, it deals the owner a share of that damage. The share runs through the usual attack, hit
 * and formula steps and is then sent to the client.
 */
using System;
using cfg.Game;
using GameProto;

namespace HotUpdateScripts
{
    /// <summary>
    /// 普通无形护盾
    /// </summary>
    class FightCallShieldBuff : FightShieldBuff
    {
        private FightAfterSkill EmitAfterSkill;
        public override void OnActivate(float param)
        {
            ShieldValue = new FixedNumeric() ;
        }

        private void ApplyBuff()
        {

        }
    }

    /// <summary>
    /// 连锁程序暂定做法
    /// </summary>
    class FightChainBuff : FightBuff
    {
        protected override void AddEventer()
        {
            Register(FightEventType.CalcDps, OnReceiveEvent);
        }

        private bool CheckTarget(EventChecker checker)
        {
            FightRole fromRole = checker.From;
            FightRole targetRole = checker.Target;
            //过滤己方目标
            if (fromRole == null || fromRole.Data.Side == OwnerRole.Data.Side)
                return false;

            //过滤自己
            if (targetRole == null || targetRole.Data.Rid == OwnerRole.Data.Rid)
                return false;

            //目标没有buff
            if (!targetRole.Data.BuffStore.HasBuffTypes.Contains(BuffType.CalcChainTagetDamage))
                return false;

            // Both roles must carry the chain-tag buff, and the two copies must come from the same
            // role; that shared applier is what links them.
            FightBuff checkbuff = targetRole.Data.BuffStore.GetBuffListByType(BuffType.CalcChainTagetDamage);
            FightBuff srcBuff = OwnerRole.Data.BuffStore.GetBuffListByType(BuffType.CalcChainTagetDamage);
            if (checkbuff.FromRole.Data.Rid != srcBuff.FromRole.Data.Rid)
                return false;

            return true;
        }

        private void OnReceiveEvent(EventChecker checker, ISkill logger)
        {
            if (!CheckTarget(checker))
                return;


            if (FightDps.PreDamageCheck(OwnerRole))
                return;
            DpsData dps = new DpsData();
            // The chained damage is credited to the role that applied this buff, not to the
            // original attacker.
            dps.from = FromRole;
            dps.to = OwnerRole;

            dps.skillLog = logger;
            // Share in thousandths: 1000 damage, 1 effective stack and EffectArgu[0] 300 give a
            // base of 300 before buffs and formulas.
            dps.baseDmg = checker.DpsValue * EffectNum * BuffConf.EffectArgu[0] / 1000f;

            //攻击方增加伤害增益buff
            FightDps.Exec_AttackDmgBuff(dps);
            //被攻击方增加伤害承受buff
            FightDps.Exec_BeHitDmgBuff(dps);
            //计算公式
            FightDps.DmgFormulas(dps);

            OwnerRole.FightBase.Eventer.OnCalcDmgEffect.Emit(checker.From, OwnerRole, 0, this);
            //被攻击方增加伤害承受buff
            FightDps.Exec_BeHitReceiveDmgBuff(dps);
            OwnerRole.ReceiveDamage(FromRole, dps.finalDmg, null);

            ComModifyHealth comHp = new ComModifyHealth();
            comHp.from = FromRole.Data.Rid;
            comHp.to = OwnerRole.Data.Rid;
            // Damage is sent as a negative num; heals in the other buffs send a positive amount.
            comHp.num = dps.finalDmg * -1;

            comHp.nhp = OwnerRole.CurrentHealth.Value;
            comHp.mhp = OwnerRole.CurrentHealth.MaxValue;
            OwnerRole.FightBase.SendCmd(comHp);
        }


    }
}
