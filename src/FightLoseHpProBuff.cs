/*
 * Keeps a property proportional to the owner's current HP. Each PropertyChange on the owner
 * re-activates the buff, so Restore removes the previous bonus and OnActivate applies current HP ×
 * EffectArgu[0] thousandths per effective stack.
 */
using System;
using cfg;
using cfg.Game;
using GameProto;
using System.Collections.Generic;

namespace HotUpdateScripts
{
    /// <summary>
    /// 通过当前生命值修改属性
    /// </summary>
    class FightLoseHpProBuff : FightBuff
    {
        private int ProType;
        private bool BufQuaType;
        private float BuffValue;
        public FightLoseHpProBuff(int proType, bool quaType)
        {
            ProType = proType;
            BufQuaType = quaType;
        }
        protected override void AddEventer()
        {
            Register(FightEventType.PropertyChange, OnReceiveEvent);
        }

        private void OnReceiveEvent(EventChecker checker, ISkill skill)
        {
            if (checker.Target == null || checker.Target.Data.Rid != OwnerRole.Data.Rid)
                return;
            Activate();
        }

        public override void OnActivate(float param)
        {
            List<int> EffArgus = BuffConf.EffectArgu;
            if (EffArgus.Count < 1)
            {
                FightDebug.Error(String.Format("buff效果参数配置错误 ID={0},参数[千分比]", BuffConf.Id));
                return;
            }


            float hpV;
            if (FightProperty.TryGetValue(OwnerRole, (int)PropertyType.CurrentHP, out hpV) == false)
            {
                // If current HP can't be read, nothing is applied, and BuffValue stays 0 from
                // Restore.
                return;
            }

            int value = EffArgus[0];
            float scale = value / 1000f;
            float addV = hpV * scale;
            // HP 2000 with EffectArgu[0] 10 and 1 stack gives 20.
            BuffValue = addV * EffectNum;
            if (ProType == (int)PropertyType.CritDmg || ProType == (int)PropertyType.CritDmgAdd ||
                ProType == (int)PropertyType.CritDmgDerateValue || ProType == (int)PropertyType.CritDmgDerateAdd ||
                ProType == (int)PropertyType.Crit)
            {
                // The five crit-related property types listed get the value times 1000, so the
                // same example gives 20000 for them.
                BuffValue *= 1000;
            }
            // Applied with !BufQuaType and reversed in Restore with BufQuaType; the flags must
            // stay opposite to cancel.
            FightProperty.TrySetValue(OwnerRole, ProType, BuffValue, !BufQuaType);
        }
        protected override void Restore()
        {
            FightProperty.TrySetValue(OwnerRole, ProType, BuffValue, BufQuaType);
            BuffValue = 0;
        }
    }
}
