/*
 * Scales a property with the owner's current HP. Every PropertyChange on the owner recomputes the
 * stack count as current HP divided by EffectArgu[0]. When the count differs, it re-activates, so
 * Restore removes the old bonus and OnActivate applies EffectArgu[1] thousandths per effective
 * stack. Stack changes go to the client, with a health sync when the property is HP or MaxHP.
 */
using System;
using cfg;
using cfg.Game;
using GameProto;
using System.Collections.Generic;

namespace HotUpdateScripts
{
    class FightDynamicProPercentBuff : FightBuff
    {
        private int ProType;
        private bool BufQuaType;
        private float BuffValue;
        public FightDynamicProPercentBuff(int proType, bool quaType)
        {
            ProType = proType;
            BufQuaType = quaType;
        }
        protected override void AddEventer()
        {
            Register(FightEventType.PropertyChange, OnReceiveEvent);
        }

        private bool CheckTarget(EventChecker checker)
        {
            return checker.Target != null && checker.Target.Data.Rid == OwnerRole.Data.Rid;
        }

        private void OnReceiveEvent(EventChecker checker, ISkill skill)
        {
            if (!CheckTarget(checker))
                return;
            int lastNum = this.OverlapNum;
            float nowPro;
            if (FightProperty.TryGetValue(OwnerRole, (int)PropertyType.CurrentHP, out nowPro) == false)
            {
                return;
            }
            List<int> EffArgus = BuffConf.EffectArgu;
            // Truncates twice: HP 2500 with EffectArgu[0] 1000 gives 2 stacks; HP below
            // EffectArgu[0] gives 0.
            int newNum = (int)nowPro / EffArgus[0];
            if (lastNum == newNum)
                return;
            this.OverlapNum = newNum;

            Activate();
            if (!String.IsNullOrEmpty(BuffConf.BuffIcon))
            {
                ComMondifyBuff comAdd = new ComMondifyBuff();
                comAdd.to = OwnerRole.Data.Rid;
                comAdd.gid = GId;
                comAdd.buffId = BuffConf.Id;
                comAdd.overlapNum = OverlapNum;
                //表示修改堆叠数
                comAdd.operate = 1;
                OwnerRole.FightBase.SendCmd(comAdd);
            }

            if (NeedHpSync())
            {
                ComModifyHealth comHp = new ComModifyHealth();
                comHp.to = OwnerRole.Data.Rid;
                comHp.nhp = OwnerRole.CurrentHealth.Value;
                comHp.mhp = OwnerRole.CurrentHealth.MaxValue;
                comHp.hideDmg = true;
                OwnerRole.FightBase.SendCmd(comHp);
            }
        }

        public override void OnActivate(float param)
        {
            List<int> EffArgus = BuffConf.EffectArgu;
            if (EffArgus.Count < 2)
            {
                FightDebug.Error(String.Format("buff效果参数配置错误 ID={0},参数[千分比][千分比]", BuffConf.Id));
                // On a bad config nothing is applied and BuffValue stays 0, as Restore left it
                // during Activate.
                return;
            }
            int value = EffArgus[1];
            float scale = value / 1000f;
            // EffectArgu[1] 50 with 2 effective stacks gives 0.05 × 2 = 0.1; the amount is kept so
            // Restore reverses exactly it.
            BuffValue = scale * EffectNum;
            // Applied with !BufQuaType and reversed in Restore with BufQuaType; the two flags must
            // stay opposite for the bonus to cancel.
            FightProperty.TrySetValue(OwnerRole, ProType, BuffValue, !BufQuaType);
        }
        protected override void Restore()
        {
            FightProperty.TrySetValue(OwnerRole, ProType, BuffValue, BufQuaType);
            // After zeroing, a second Restore before the next apply passes 0.
            BuffValue = 0;
        }

        public override bool NeedHpSync()
        {
            return ProType == (int)PropertyType.HP || ProType == (int)PropertyType.MaxHP;
        }
    }
}
