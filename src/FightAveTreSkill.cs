/*
 * Sets every target's HP to the same fraction of its own max HP, where the fraction is the group's
 * total HP divided by its total max HP. After each change it raises the HP-change event and sends
 * a health command with hideDmg set and no num.
 */
using System.Collections.Generic;
using cfg.Game;

namespace HotUpdateScripts
{
    /// <summary>
    /// 加平均血量治疗类
    /// </summary>
    class FightAveTreSkill : FightEffectSkill
    {



        public FightAveTreSkill(FightRole role, SkillAfteratkData skillConf) : base(role, skillConf) { }

        protected override void DoLogic()
        {
            FightDebug.Log($"治疗类技能执行逻辑...");
            float sumMaxHp=0;
            float sumHp=0;
            List<FightRole>newTargets=new List<FightRole>();
            Targets.ForEach(target =>
            {
                sumMaxHp += target.CurrentHealth.MaxHp.Value;
                sumHp += target.CurrentHealth.Hp.Value;
                newTargets.Add(target);
            });
            // For example, targets at 300/1000 and 900/1000 give 1200/2000 = 0.6, so each ends at
            // 600. A lone target keeps its own ratio.
            var averageVal = sumHp / sumMaxHp;
            newTargets.ForEach(target =>
           {
               var oldHpv = target.CurrentHealth.Hp.Value;
               var effe = target.CurrentHealth.MaxHp.Value * averageVal;
               // The new HP is written directly with Set rather than through a cure, so the change
               // is not a heal amount.
               target.CurrentHealth.Hp.Set(effe);
               OwnerRole.FightBase.Eventer.OnCurHpChange.Emit(OwnerRole, target, this);
               ComModifyHealth comModify = new ComModifyHealth();
               comModify.to = target.Data.Rid;
               comModify.hideDmg=true;
               comModify.nhp=target.CurrentHealth.Value;
               comModify.mhp=target.CurrentHealth.MaxValue;
               OwnerRole.FightBase.SendCmd(comModify);
               DoEffectSK(true, target);
           });
            
        }

    }
}
