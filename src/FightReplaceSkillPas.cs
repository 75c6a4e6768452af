/*
 * Swaps the main skill in one visible slot for another id, keeping the old skill's level.
 */
using cfg.Game;

namespace HotUpdateScripts
{
    /// <summary>
    /// 替换主技能（技能池）
    /// </summary>
    class FightReplaceSkillPas : FightPassive
    {
        public override void OnEvent(ISkill logger)
        {
            FightDebug.Log("触发替换主技能");
            
            var index = PassiveConf.Callback[0];
            var target = PassiveConf.Callback[1];
            // Callback[0] is the slot index into ShowSkills and Callback[1] the replacement id. An
            // out-of-range slot, an unchanged id, or a slot whose skill is absent from Skills
            // leaves everything as it was.
            if (index < 0 || index > OwnerRole.ShowSkills.Count - 1)
                return;
            var source = OwnerRole.ShowSkills[index];
            if(source == target)
                return;
            if (OwnerRole.Data.Skills.TryGetValue(source, out var skill))
            {
                OwnerRole.Data.Skills.Remove(source);
                OwnerRole.AddSkill(target,skill.SkillLv,false);
                OwnerRole.ShowSkills[index] = target;
            }
        }
    }
}
