/*
 * Draws action value from targets the same way as FightDrawActValueSkill, but splits the total
 * evenly among all living roles on the owner's side instead of giving it to the owner alone. Each
 * ally whose value changes gets its own command.
 */
using System.Collections.Generic;
using cfg.Game;

namespace HotUpdateScripts
{
    /// <summary>
    /// 调整行动值类技能
    /// </summary>
    class FightDrawActValueToTeamSkill : FightAfterSkill
    {

        public FightDrawActValueToTeamSkill(FightRole role, SkillAfteratkData skillConf) : base(role, skillConf) { }

        protected override void DoLogic()
        {
            FightDebug.Log($"DrawActValueToTeam类技能执行逻辑...");
            float total = 0;
            int pre = SkillArgs[0];
            Targets.ForEach(target =>
            {
                int value = target.ChangeActValue(-(int)(pre / 10f));
                total += value;
                FightDebug.Log($"{OwnerRole.Data.Rid}吸收{target.Data.Rid}行动值{value}");
                if (value > 0)
                {
                    ComModifyOperate operate = new ComModifyOperate();
                    operate.to = target.Data.Rid;
                    operate.nv = target.Data.Operate.Value;
                    OwnerRole.FightBase.SendCmd(operate);
                }
                DoEffectSK(value>0,target);
            });
            if (total == 0)
                return;
            // The owner is part of this list while it is alive.
            List<FightRole> allList=OwnerRole.FightBase.Roles.FindAll(o=>o.Data.Side==OwnerRole.Data.Side&&o.Data.ALive);
            // For example, 30 drawn and 4 living allies gives 7.5 each. If no role on the side is
            // alive, the division is by zero and the loop below has nothing to visit.
            var perTotal=total/ allList.Count;
            foreach(var role in allList){
                var per=role.ChangeActValue(perTotal);
                // Allies whose value did not change get no command.
                if(per==0)
                    continue;
                ComModifyOperate oc = new ComModifyOperate();
                oc.to = role.Data.Rid;
                oc.nv = role.Data.Operate.Value;
                OwnerRole.FightBase.SendCmd(oc);
            }
        }
    }
}
