/*
 * Adds to the maximum cooldown of each target's skills, picked by position. SkillArgs are (index,
 * cd) pairs, and a trailing unpaired value is ignored. A target counts as affected if at least one
 * listed skill was found in Data.Skills.
 */
using System;
using cfg.Game;

namespace HotUpdateScripts
{
    /// <summary>
    /// 削弱技能CD比
    /// </summary>
    class FightSkillMaxCDSkill : FightAfterSkill
    {

        public FightSkillMaxCDSkill(FightRole role, SkillAfteratkData skillConf) : base(role, skillConf) { }

        protected override void DoLogic()
        {
            FightDebug.Log($"skillMaxCD类技能执行逻辑...");
            var args = SkillArgs;
            Targets.ForEach(target =>
           {
               var takeEffect=false;
               for (int i = 0; i + 1 < args.Count;)
               {
                   int skillIndex = args[i];
                   int cd = args[i + 1];
                   // Negative indexes are clamped to 0, and an index at or past ShowSkills.Count
                   // is skipped.
                   skillIndex = skillIndex < 0 ? 0 : skillIndex;
                   if (skillIndex >= target.ShowSkills.Count)
                   {
                       i+=2;
                       continue;
                   }
                   // The id is read from Data.SkillsInfo at the checked index.
                   var skillId=target.Data.SkillsInfo[skillIndex].skillid; 
                   if(target.Data.Skills.TryGetValue(skillId,out var skill))
                   {
                       skill.MaxCD+=cd;
                       // MaxCD never drops below 0, so MaxCD 3 with cd -5 ends at 0.
                       skill.MaxCD=Math.Max(0, skill.MaxCD);
                       takeEffect=true;
                   }else{
                       FightDebug.Error($"{target.Data.HeroID}找不到该技能{skillId}");
                   }
                   i+=2;

               }
                DoEffectSK(takeEffect,target);

           });
        }

    }
}
