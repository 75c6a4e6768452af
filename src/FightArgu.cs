/*
 * Static combat helpers: a random roll against a probability for after-attack skills, an argument
 * check that logs failures, and an adjustment to buff duration from the role's duration-modifying
 * buffs.
 */
using cfg.Game;
namespace HotUpdateScripts
{
    /// <summary>
    /// 战斗相关参数和逻辑
    /// </summary>
    class FightArgu
    {



        public const int StepNum = 10;

        public static bool Exec_Pr(FightAfterSkill pSkill, int pr)
        {

            // The roll is drawn from 1 to 1000 and succeeds when it is no higher than pr, so pr is
            // read on the same 1000-point scale.
            int rand = pSkill.OwnerRole.FightBase.Rand(1, 1000);
            FightDebug.Log($"子技能 {pSkill.AfterSkillConf.Id} 效果触发概率判断：{rand}, Bool: {rand <= pr}");
            return rand <= pr;
        }


        public static bool CheckAfterSkillArgu(SkillAfteratkData skillAfteratk)
        {
            bool check = FightSkillCheck.CheckAfterSkillArgu(skillAfteratk, out var log);
            if (!check)
                FightDebug.Error(log);
            return check;
        }


        /// <summary>
        /// 获取buff修正^持续时间
        /// </summary>
        /// <param name="role"></param>
        /// <param name="buffEffect"></param>
        public static int GetBuffDuration(FightRole role, int buffEffect, int round)
        {
            // A round of -1 is returned unchanged and never receives a bonus.
            if (round == -1) return round;
            //类型等于修改特定Buff持续时间的Buff
            var list = role.Data.BuffStore.GetBuffListByFilter((item) => item.BuffConf.BuffType == cfg.Game.BuffType.ModifyBuffDuration, null);
            if (list.Count == 0) return round;
            // Only the first matching buff counts. It adds its Duration only when its BuffEffect
            // matches, so round 3 with Duration 2 becomes 5.
            var buff = list[0] as FightModifyBuffDurationBuff;
            if (buffEffect != buff.BuffEffect) return round;
            round += buff.Duration;
            return round;
        }
    }


}
