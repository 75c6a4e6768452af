/*
 * Ties the owner's Crit to the owner's own buffs. Whenever a buff is added to or removed from the
 * owner, it counts the owner's buffs whose Effect is 0. If that count changed, it becomes the
 * stack count, and the buff re-activates so the old Crit bonus is removed and EffectArgu[0]
 * thousandths per effective stack are added. The new stack count is then sent to the client.
 */
using System;
using cfg.Game;
using GameProto;
using System.Collections.Generic;

namespace HotUpdateScripts
{
    /// <summary>
    /// 获得数量以提高伤害buff
    /// FightEventType.RemoveBuff
    /// FightEventType.AddBuff
    /// 属性加成BuffEffect 百分比 
    /// EffectArgu[20%属性提升] 千分比
    /// </summary>
    class FightGainNumAddDmgBuff : FightBuff
    {
        private float BuffValue;

        protected override void AddEventer()
        {
            Register(FightEventType.RemoveBuff, OnReceiveEvent);
            Register(FightEventType.AddBuff, OnReceiveEvent);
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
            int newNum = 0;
            OwnerRole.Data.BuffStore.ForEach((buff) =>
            {
                // Counts every buff in the owner's store, this one included when its own Effect is
                // 0.
                if (buff.BuffConf.Effect == 0)
                {
                    newNum++;
                }
            });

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

        }

        public override void OnActivate(float param)
        {
            List<int> EffArgus = BuffConf.EffectArgu;
            if (EffArgus.Count < 1)
            {
                FightDebug.Error(String.Format("buff效果参数配置错误 ID={0},参数[千分比]", BuffConf.Id));
                return;
            }
            int value = EffArgus[0];
            float scale = value / 1000f;
            // EffectArgu[0] 200 with 3 effective stacks gives 0.2 × 3 = 0.6 Crit.
            BuffValue = scale * EffectNum;
            FightDebug.Log(string.Format("ProType ={0},BuffValue = {1}", PropertyType.Crit, BuffValue));
            // Applied with true and reversed in Restore with false; the pair must stay opposite
            // for the bonus to cancel.
            FightProperty.TrySetValue(OwnerRole, (int)PropertyType.Crit, BuffValue, true);
        }
        protected override void Restore()
        {
            FightProperty.TrySetValue(OwnerRole, (int)PropertyType.Crit, BuffValue, false);
            BuffValue = 0;
        }
    }
}
