/*
 * Changes the current cooldowns of each target's skills, picked by position in ShowSkills.
 * SkillArgs are (index, cd) pairs, and a trailing unpaired value is ignored. A target counts as
 * affected if at least one listed skill was found.
 */
using System;
using cfg.Game;

namespace HotUpdateScripts
{
    /// <summary>
    /// 累加技能CD比
    /// </summary>
    class FightSkillCDSkill : FightAfterSkill
    {

        public FightSkillCDSkill(FightRole role, SkillAfteratkData skillConf) : base(role, skillConf) { }

        protected override void DoLogic()
        {
            FightDebug.Log($"skillCD类技能执行逻辑...");
            var args = SkillArgs;
            Targets.ForEach(target =>
           {
               var takeEffect=false;
               for (int i = 0; i + 1 < args.Count;)
               {
                   int skillIndex = args[i];
                   int cd = args[i + 1];
                   // Negative indexes are clamped to 0, and indexes at or past ShowSkills.Count
                   // are skipped.
                   skillIndex = skillIndex < 0 ? 0 : skillIndex;
                   if (skillIndex >= target.ShowSkills.Count)
                   {
                       i+=2;
                       continue;
                   }

                   var skillId=target.ShowSkills[skillIndex];                 
                   if(target.Data.Skills.TryGetValue(skillId,out var skill))
                   {
                       // cd is negated before MinusCD, so a cd of 2 passes -2.
                       skill.MinusCD(cd*-1);
                       takeEffect=true;
                   }else{
                       // A listed id missing from Data.Skills is logged and does not count as
                       // taking effect.
                       FightDebug.Error($"{target.Data.HeroID}找不到该技能{skillId}");
                   }

                   i+=2;

               }
                DoEffectSK(takeEffect,target);

           });
        }

    }
}
