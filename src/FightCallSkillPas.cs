/*
 * Runs every id in the passive's Callback list. Ids whose decimal text begins with 1 or 9 are
 * queued as main skills with no target. All other ids are fetched as the owner's sub-skills and
 * emitted at once.
 */
using System;
using cfg.Game;

namespace HotUpdateScripts
{
    /// <summary>
    /// 添加主技能，EmitInSkill
    /// </summary>
    class FightCallSkillPas : FightPassive
    {
        public override void OnEvent(ISkill skill)
        {
            FightDebug.Log($"触发被动执行子技能");
            foreach (var item in PassiveConf.Callback)
            {
                if (item.ToString().StartsWith("1") || item.ToString().StartsWith("9"))
                {
                    OwnerRole.FightBase.AddPassiveMainSkill(OwnerRole, item ,0);
                }
                else
                {
                    var src = OwnerRole.GetAfterAtk(item);
                    if (src == null)
                        continue;
                    // Linking the sub-skill back to this passive lets FightTarget.From resolve
                    // TriggerPassiveFrom and TriggerPassiveTarget through the owner's
                    // PassiveStore.
                    src.SourceSkillId = PassiveConf.Id;
                    if (src is FightBuffDmgSkill dmgSkill)
                    {
                        // A buff damage sub-skill takes its effect count from the checker's
                        // OverlayNum.
                        dmgSkill.EffectNum = Checker.OverlayNum;
                    }
                    src.Emit(null);
                }
            }
        }
    }
}
