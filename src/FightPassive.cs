/*
 * Base for passives. AddEventer registers CheckEmit as the gate and OnReceiveEvent as the
 * callback, and keeps the returned checker, whose From and Target identify the trigger. Each
 * accepted event counts toward TotalEmitTimes before the subclass OnEvent runs. CheckEmit rejects
 * while a cooldown is active or the per-round cap is reached, then rolls a chance. RefreshCD, the
 * per-round refresh, ticks the cooldown and duration, restarts the cooldown if the passive fired,
 * and clears the count.
 */
using cfg.Game;

namespace HotUpdateScripts
{
    /// <summary>
    /// 被动技能逻辑（技能重载方案：CD优先于CallBack）
    /// 初步设计触发方案：Layer1，被动触发逻辑执行
    /// </summary>
    public class FightPassive : FightBuffBase
    {
        /// <summary>
        /// 当前CD
        /// </summary>
        private int CurrentCD = 0;
        /// <summary>
        /// 自增累加，只有施放整场加一次回合结束减一次，避免多次施放加数
        /// </summary>
        private int TotalEmitTimes = 0;

        public SkillPassiveData PassiveConf;

        public int CD;
        
        protected EventChecker Checker;
        
        public override FightRole FromRole { get; set; }

        public FightRole TriggerPassiveRole =>  Checker.From; //触发被动角色
        
        public FightRole TriggerPassiveTarget => Checker.Target;//被动触发目标
        
        protected override void AddEventer()
        {
            Checker = Register(PassiveConf, CheckEmit, OnReceiveEvent, OwnerRole);
        }

        private void OnReceiveEvent(ISkill skill)
        {
            FightDebug.Log($"角色 {this.OwnerRole.Data.UniqueId} 被动技能 {PassiveConf.Id} 执行");
            //在回调函数处处理计数值累加
            TotalEmitTimes++;
            // The count is raised before OnEvent, so only events that passed CheckEmit use up
            // MaxEmitTimes.
            OnEvent(skill);
        }

        /// <summary>
        /// FightPassive需要重载接口构造CallBack
        /// </summary>
        /// <param name="skill"></param>
        public virtual void OnEvent(ISkill skill) { }
        
        /// <summary>
        /// 触发符合条件原则：有CD，MaxEmitTime 且 概率, return emitResult
        /// </summary>
        /// <returns></returns>
        protected bool CheckEmit()

        {
            FightDebug.Log($"{OwnerRole.Data.Rid}被动{PassiveConf.Id}当前CD={CurrentCD}TotalEmitTimes ={TotalEmitTimes},触发事件={PassiveConf.When}");
            // A MaxEmitTimes of 1 allows one trigger between refreshes, and 0 blocks the passive
            // entirely.
            if (CurrentCD != 0 || TotalEmitTimes >= PassiveConf.MaxEmitTimes)
                return false;
            
            var rand = OwnerRole.FightBase.Rand(1, 1000);
            FightDebug.Log($"{OwnerRole.Data.Rid}被动技能 {PassiveConf.Id} 触发几率判断：{rand}");
            // The roll comes from Rand(1, 1000); a PasPr of 300 accepts rolls of 300 or below.
            return rand <= PassiveConf.PasPr;
        }
        
        public override void Clear()
        {
            FightDebug.Log($"{OwnerRole.Data.UniqueId} 准备移除被动：{PassiveConf.Id} ");
            Checker = null;
            OwnerRole.Data.PassiveStore.RemovePassive(PassiveConf.Id);
        }
        
        /// <summary>
        /// 当前buff CD消失
        /// </summary>
        /// <param name="pVal"></param>
        public void MinusCD(int pVal = 1)
        {
            CurrentCD -= pVal;
            // Clamped, so subtracting more than remains, such as 3 from 1, leaves 0 rather than a
            // negative cooldown.
            if (CurrentCD < 0) 
                CurrentCD = 0;
        }
        
        /// <summary>
        /// 回合刷新buff的CD逻辑
        /// 注意：大部分UI需要显示总触发次数时TotalEmitTimes，这里在最后阶段刷新
        /// </summary>
        public void RefreshCD()
        {
            // Ticking before restarting matters. With CD 2, a passive that fired is set to 2 and
            // stays blocked through the next two rounds, as the following refreshes tick it to 1
            // and then to 0. It can fire again in the round after that.
            MinusCD();
            MinusDuration();
            //什么时候施放+1决定什么时候刷新CD
            //如果被动触发过就刷新CD，否则不刷新
            if (TotalEmitTimes != 0)
            {
                CurrentCD = CD;
            }
            
            ResetEmitTimes();
        }

        /// <summary>
        /// 每回合重置部分属性
        /// </summary>
        void ResetEmitTimes()
        {
            //重置被动触发次数
            TotalEmitTimes = 0;
        }
    }
}
