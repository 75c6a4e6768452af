/*
 * Inserts every sub-skill id in the passive's Callback into the main skill that owns the sub-skill
 * whose event fired this passive; events from any other kind of skill are ignored.
 */
using cfg.Game;

namespace HotUpdateScripts
{
    /// <summary>
    /// 向当前主技能插播子技能
    /// </summary>
    class FightInsertSkillPas : FightPassive
    {
        public override void OnEvent(ISkill logger)
        {
            FightDebug.Log("触发插播子技能");
            //被动中调用技能时获取当前的主技能
            if (!(logger is FightAfterSkill afterSkill))
                return;
            
            var mainSkill = afterSkill.GetMainSkill();
            foreach (var item in PassiveConf.Callback)
            {
                mainSkill.InsertAfterSkill(item);
            }
        }
    }
}
