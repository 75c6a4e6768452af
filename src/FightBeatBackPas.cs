/*
 * Counter-attack passive that queues one of the owner's main skills aimed at the role that
 * triggered the passive.
 */
using cfg.Game;

namespace HotUpdateScripts
{
    /// <summary>
    /// 受击后需要立刻反击
    /// </summary>
    class FightBeatBackPas : FightPassive
    {
        public override void OnEvent(ISkill skill)
        {
            FightDebug.Log($"触发反击被动执行普攻技能");
            // Callback holds a one-based skill slot, so 2 picks SkillsInfo[1]; an empty Callback
            // falls back to slot 0.
            var index = PassiveConf.Callback.Count == 0 ? 0 : PassiveConf.Callback[0] - 1;
            OwnerRole.FightBase.AddPassiveMainSkill(OwnerRole, OwnerRole.Data.SkillsInfo[index].skillid ,TriggerPassiveRole.Data.Rid);
        }
    }
}
