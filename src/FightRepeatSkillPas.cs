/*
 * Passive that queues the current main skill from the triggering event once more on its owner,
 * with no explicit target.
 */
using cfg.Game;

namespace HotUpdateScripts
{
    /// <summary>
    /// 重复执行当前主技能
    /// </summary>
    class FightRepeatSkillPas : FightPassive
    {
        public override void OnEvent(ISkill logger)
        {
            FightDebug.Log("触发被动重新执行当前主技能");
            //被动中调用技能时获取当前的主技能
            OwnerRole.FightBase.AddPassiveMainSkill(OwnerRole, Checker.MainSkillId ,0);
        }
    }
}
