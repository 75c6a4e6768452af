/*
 * Changes each target's action value by a percentage that grows with the highest stack count of a
 * given buff held by the owner. The new value is sent only for targets whose value actually
 * changed.
 */
using cfg.Game;

namespace HotUpdateScripts
{
    /// <summary>
    /// 调整行动值类技能
    /// </summary>
    class FightBuffAddActValueSkill : FightAfterSkill
    {

        public FightBuffAddActValueSkill(FightRole role, SkillAfteratkData skillConf) : base(role, skillConf) { }

        protected override void DoLogic()
        {
            FightDebug.Log($"AddActValue类技能执行逻辑...");
            float total = 0;
            int pre = SkillArgs[0];
            int buffId = SkillArgs[1];
            int buffPre = SkillArgs[2];
            int num=0;
            // Only the largest OverlapNum among the owner's buffs with id buffId counts. If the
            // owner has no such buff, num stays 0 and no bonus applies.
            OwnerRole.Data.BuffStore.ForEach(buff=>{
                if(buff.BuffConf.Id==buffId){
                    if(num<buff.OverlapNum){
                        num=buff.OverlapNum;
                    }
                }
            });
            Targets.ForEach(target =>
            {
                // For example, pre 300, buffPre 100 and num 2 give 300 * (0.2 + 1) / 10 = 36,
                // truncated to an int.
                int percent = (int)(pre * (buffPre * num / 1000f + 1) / 10f);
                int value = target.ChangeActValue(percent);
                total += value;
                if (value != 0)
                {
                    ComModifyOperate operate = new ComModifyOperate();
                    operate.to= target.Data.Rid;
                    operate.nv=target.Data.Operate.Value;
                    OwnerRole.FightBase.SendCmd(operate);
                }
                DoEffectSK(value != 0,target);
            });
      
        }

    }
}
