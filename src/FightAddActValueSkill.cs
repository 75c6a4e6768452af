/*
 * Changes each target's act value by a tenth of the first skill argument. When a target's value
 * really changes, it sends a command with that target's Rid and its new Operate value. The
 * follow-up effect runs for every target, marked successful only when its value changed.
 */
using cfg.Game;

namespace HotUpdateScripts
{
    class FightAddActValueSkill : FightAfterSkill
    {
        public FightAddActValueSkill(FightRole role, SkillAfteratkData skillConf) : base(role,skillConf)
        {
        }
        
        protected override void DoLogic()
        {
            
            FightDebug.Log($"AddActValue类技能执行逻辑...");
            float total = 0;
            var pre = SkillArgs[0]; //行动条增加量
            // 这个主逻辑中只有0被调用;第二个参数暂无任何作用，未来也可以有，行动条增加量计算是还是不一样，例如杀死目标行动条增加量更大
            Targets.ForEach(target =>
            {
                // The tenth is truncated to an integer: an argument of 250 gives 25, while
                // anything from -9 to 9 gives 0 and changes nothing.
                var value = (int)(pre/10f);
                var change =  target.ChangeActValue(value);
                total += change;
                if (change != 0)
                {
                    var cmd = new ComModifyOperate();
                    cmd.to = target.Data.Rid;
                    cmd.nv = target.Data.Operate.Value;
                    OwnerRole.FightBase.SendCmd(cmd);
                }
                DoEffectSK(change != 0,target);
            });
        }
    }
}
