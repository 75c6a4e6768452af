/*
 * Base lifecycle shared by buffs: a duration countdown, stack-to-effect conversion and event
 * subscriptions that are released when the buff ends. Init calls AddEventer before OnInit.
 * Activate first undoes the previous application through Restore, so it can run again whenever
 * stacks change. End runs Restore, OnEnd, unregistration and Clear in that order, and SetDuration
 * calls End once the countdown reaches zero unless the buff is permanent.
 */
using System;
using cfg.Game;
using GameProto;
using System.Collections.Generic;

namespace HotUpdateScripts
{
    /// <summary>
    /// buff基类
    /// </summary>
    public partial class FightBuffBase : ISkill
    {
        public int AfterSkillId;
        private int Duration;

        /// <summary>
        /// OverlapNum is the stack count and BufParNum the stacks needed per effect; Activate
        /// derives EffectNum from the two.
        /// </summary>
        public int OverlapNum = 0;
        public int EffectNum = 0;
        public int BufParNum = 1;
        private List<EventChecker> events = new List<EventChecker>();

        public virtual FightRole FromRole { get; set; }

        public int Round
        {
            get { return Duration; }
            set
            {
                //-1表示永久存在
                AlwaysExist = value == -1;
                Duration = value;
            }
        }

        public bool AlwaysExist { get; private set; }

        public void Init()
        {
            AddEventer();
            OnInit();
        }

        public virtual void OnInit()
        {
        }

        public virtual void Activate(float param = 0f)
        {
            Restore();
            // Rounds OverlapNum / BufParNum half up: 3 stacks with BufParNum 2 give 1.5 + 0.5 = 2,
            // 1 stack gives 1, 0 stacks give 0.
            EffectNum = (int)(OverlapNum * 1f / BufParNum + 0.5f);
            OnActivate(param);
        }

        public virtual void OnActivate(float param)
        {
        }

        protected virtual void Restore()
        {
        }

        protected virtual void OnEnd(ISkill skill)
        {
        }

        public void End(ISkill skill = null)
        {
            Restore();
            OnEnd(skill);
            UnRegisterAllEvents();
            Clear();
        }

        public virtual void Clear()
        {
        }

        /// <summary>
        /// Extends without an end check; a buff sitting at 0 only ends when MinusDuration or
        /// SetDuration runs.
        /// </summary>
        public int AddDuration(int pVal = 1)
        {
            Duration += pVal;
            return Duration;
        }

        public int MinusDuration(int pVal = 1)
        {
            // Clamps at 0 and goes through SetDuration so the end check runs. A buff made
            // permanent with Round = -1 drops to 0 here but stays, because SetDuration does not
            // change AlwaysExist.
            Duration -= pVal;
            if (Duration < 0)
                Duration = 0;
            SetDuration(Duration);
            return Duration;
        }

        public int SetDuration(int newVal)
        {
            Duration = newVal;
            if (Duration == 0 && !AlwaysExist)
            {
                End(null);
            }
            return Duration;
        }

        protected virtual void AddEventer()
        {
        }

        protected EventChecker Register(FightEventType type, Action<EventChecker, ISkill> handler)
        {
            // A null checker is returned untracked, so UnRegisterAllEvents never sees it.
            EventChecker checker = OwnerRole.FightBase.Eventer.Register(type, handler);
            if (checker == null)
                return null;
            events.Add(checker);
            return checker;
        }

        protected EventChecker Register(SkillPassiveData cfg, Func<bool> preEmitCheck, Action<ISkill> handler, FightRole role)
        {
            EventChecker checker = OwnerRole.FightBase.Eventer.Register(cfg, preEmitCheck, handler, role);
            if (checker == null)
                return null;
            events.Add(checker);
            return checker;
        }

        protected void UnRegister(EventChecker checker)
        {
            OwnerRole.FightBase.Eventer.UnRegister(checker);
        }

        protected void UnRegisterAllEvents()
        {
            foreach (EventChecker checker in events)
            {
                OwnerRole.FightBase.Eventer.UnRegister(checker);
            }
            events.Clear();
        }
    }
}
