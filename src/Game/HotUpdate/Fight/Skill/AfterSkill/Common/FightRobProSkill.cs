using cfg.Game;
using Com.Proto;
using System.Collections.Generic;

namespace HotUpdateScripts
{
    /// <summary>
    /// 掠夺属性类
    /// </summary>
    class FightRobProSkill : FightAfterSkill
    {

        public FightRobProSkill(FightRole role, SkillAfteratkData skillConf) : base(role, skillConf) { }

        protected override void DoLogic()
        {
            FightDebug.Log($"RobPro类技能执行逻辑...");
        }

        //--目标，0是自己，其他为队友
        private List<FightRole> GetToRole(int pRobTarget)
        {
            if (pRobTarget == 0)
            {
                return new List<FightRole>() { OwnerRole };
            }
            else
            {
                return OwnerRole.FightBase.Roles.FindAll(role => role.Data.Side == OwnerRole.Data.Side && !role.IsDead());
            }
        }
    }
}
