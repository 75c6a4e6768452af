/*
 * Holds one listener for a fight event and decides whether it fires. An emitter fills the public
 * per-emit fields and calls Check. Check runs the optional pre-check, then the ordered role, skill
 * and buff checks in OnCheck, then the extra conditions in AddConCheck, and invokes Handler only
 * if all pass; Reset then clears the per-emit fields. Conditions come from config strings that one
 * of the Init overloads parses into key/value dictionaries. SetValue must supply the FightBase
 * before any buff or extra-condition lookup, and a checker built with a custom handler skips every
 * condition.
 */
using System;
using System.Collections.Generic;

namespace HotUpdateScripts
{
    public class EventChecker
    {
        /// <summary>
        /// Per-emit parameters: SetEventParam sets them just before Check and Reset clears them
        /// afterwards. For From, Target and the three ids, null or zero means the event did not
        /// supply the value, and the matching check passes.
        /// </summary>
        public FightRole From;
        public FightRole Target;
        public int MainSkillId;
        public int AfterSkillId;
        public int BuffId;
        public bool Succeed;
        public int OverlayNum;
        public float DpsValue;
        public int ProType;
        protected FightBase FightBase;

        protected Action<ISkill> Handler;
        protected Action<EventChecker, ISkill> CustomHandler;
        protected FightRole OwnerRole;
        protected Func<bool> preCheck;

        /// <summary>
        /// One dictionary per AddCon entry; AddConCheck requires every entry to hold, so an empty
        /// list adds no condition.
        /// </summary>
        protected List<Dictionary<string, string>> AddConArgs = new List<Dictionary<string, string>>();
        protected Dictionary<string, string> FromArgs = new Dictionary<string, string>();
        protected Dictionary<string, string> TargetArgs = new Dictionary<string, string>();
        protected Dictionary<string, string> MainSkillArgs = new Dictionary<string, string>();
        protected Dictionary<string, string> AfterSkillArgs = new Dictionary<string, string>();
        protected Dictionary<string, string> BuffArgs = new Dictionary<string, string>();
        /// <summary>
        /// Only the global-event Init fills this, so for passives it stays empty and FightEndCheck
        /// passes.
        /// </summary>
        protected Dictionary<string, string> FightEndArgs = new Dictionary<string, string>();

        /// <summary>
        /// IsRoleCheck uses these to pick the Self, Friend and Enemy role groups.
        /// </summary>
        byte friendSide;
        byte enemySide;
        int selfRid;
        /// <summary>
        /// Reset does not touch this, so it keeps whatever OnFightEndChecker.SetEventParam last
        /// wrote.
        /// </summary>
        public bool Win = false;
        /// <summary>
        /// SetValue sets this from the type that chose the checker's listener list;
        /// FightEventer.UnRegister switches on it to find that list again.
        /// </summary>
        public cfg.Game.FightEventType EventType;
        string log = string.Empty;
        /// <summary>
        /// FightEventer.Register calls this right after creating the checker. BuffCheck,
        /// FightEndCheck, IsRoleCheck and CheckCondition all read FightBase later.
        /// </summary>
        public void SetValue(FightBase fightBase, cfg.Game.FightEventType eventType)
        {
            FightBase = fightBase;
            EventType = eventType;
        }
        /// <summary>
        /// 自定义事件
        /// </summary>
        /// <param name="customHandler"></param>
        public void Init(Action<EventChecker, ISkill> customHandler)
        {
            // With CustomHandler set, Check calls only this and skips every condition and Handler.
            CustomHandler = customHandler;
        }

        //监听角色被动
        public void Init(cfg.Game.SkillPassiveData cfg, Func<bool> preEmitCheck, Action<ISkill> handler, FightRole role)
        {
            // Each AddCon string becomes its own dictionary, so its keys are evaluated together as
            // one condition.
            foreach (var item in cfg.AddCon)
                AddConArgs.Add(FightUtils.StrToKV(item));
            FromArgs = FightUtils.StrToKV(cfg.FromCheck);
            TargetArgs = FightUtils.StrToKV(cfg.TargetCheck);
            MainSkillArgs = FightUtils.StrToKV(cfg.MainSkillCheck);
            AfterSkillArgs = FightUtils.StrToKV(cfg.AfterSkillCheck);
            BuffArgs = FightUtils.StrToKV(cfg.BuffCheck);

            Handler = handler;
            OwnerRole = role;
            preCheck = preEmitCheck;
            // OwnerRole is dereferenced here. Any side other than 1 gets enemy side 1; for
            // example, side 2 gives enemySide 1.
            friendSide = OwnerRole.Data.Side;
            enemySide = (byte)(friendSide == 1 ? 2 : 1);
            selfRid = OwnerRole.Data.Rid;
            log = $"被动{cfg.Id}事件{cfg.When}";
        }
        //监听全局事件
        public void Init(cfg.Game.FightGlobalEventData cfg, Action<ISkill> handler)
        {
            foreach (var item in cfg.AddCon)
                AddConArgs.Add(FightUtils.StrToKV(item));
            FromArgs = FightUtils.StrToKV(cfg.FromCheck);
            TargetArgs = FightUtils.StrToKV(cfg.TargetCheck);
            MainSkillArgs = FightUtils.StrToKV(cfg.MainSkillCheck);
            AfterSkillArgs = FightUtils.StrToKV(cfg.AfterSkillCheck);
            BuffArgs = FightUtils.StrToKV(cfg.BuffCheck);
            FightEndArgs = FightUtils.StrToKV(cfg.FightEndCheck);
            // No OwnerRole or preCheck is set, so role checks receive a null owner and Check goes
            // straight to OnCheck.
            Handler = handler;

            // The global view fixes side 1 as friend, side 2 as enemy and Rid 0 as self.
            friendSide = 1;
            enemySide = 2;
            selfRid = 0;
            log = $"全局{cfg.Id}事件{cfg.When}";
        }

        /// <summary>
        /// Every path ends in Reset, so per-emit fields never carry into the next emit; a custom
        /// handler must read them during its own call.
        /// </summary>
        protected void Check(ISkill skill = null)
        {
            if (CustomHandler != null)
            {
                CustomHandler(this, skill);
            }
            else
            {
                // The && operators short-circuit: preCheck (passives only) runs first, then
                // OnCheck, then AddConCheck. preCheck therefore runs on every emit, while
                // AddConCheck runs only after the built-in checks pass.
                if (preCheck == null ? OnCheck() && AddConCheck() : preCheck() && OnCheck() && AddConCheck())
                {
                    OnEvent(skill);
                }
            }
            Reset();
        }

        /// <summary>
        /// Stops at the first failing check; OnFightEndChecker overrides this to use FightEndCheck
        /// instead.
        /// </summary>
        protected virtual bool OnCheck()
        {
            if (!FromCheck()) return false;
            if (!TargetCheck()) return false;
            if (!MainSkillCheck()) return false;
            if (!AfterSkillCheck()) return false;
            if (!BuffCheck()) return false;
            return true;
        }

        protected bool FromCheck()
        {
            // Events that supply no source pass; otherwise the role is tested against FromArgs
            // relative to OwnerRole.
            if (From == null) return true;
            return FightTarget.RoleCheck(From, FromArgs, OwnerRole);
        }
        protected bool TargetCheck()
        {
            if (Target == null) return true;
            return FightTarget.RoleCheck(Target, TargetArgs, OwnerRole);
        }
        protected bool MainSkillCheck()
        {
            // Zero means no main skill was resolved for this emit, so the condition is skipped
            // rather than failed.
            if (MainSkillId == 0) return true;
            foreach (var item in MainSkillArgs)
            {
                var Key = item.Key;
                if (string.IsNullOrEmpty(Key)) continue;
                var Value = item.Value;
                // A non-numeric value is logged and ignored, not counted as a failure. Only the
                // MainSkillID key is compared; for example, MainSkillID=1001 fails when
                // MainSkillId is 1002.
                if (!int.TryParse(Value, out var ID))
                {
                    FightDebug.Error("MainSkillCheck参数格式不对" + Key + "=" + Value);
                    continue;
                }
                switch (Key)
                {
                    case "MainSkillID":
                        if (MainSkillId != ID) return false;
                        break;
                }
            }
            return true;
        }
        protected bool AfterSkillCheck()
        {
            if (AfterSkillId == 0) return true;
            foreach (var item in AfterSkillArgs)
            {
                var Key = item.Key;
                if (string.IsNullOrEmpty(Key)) continue;
                var Value = item.Value;
                if (!int.TryParse(Value, out var ID))
                {
                    FightDebug.Error("AfterSkillCheck参数格式不对" + Key + "=" + Value);
                    continue;
                }
                switch (Key)
                {
                    case "SkillID":
                        if (AfterSkillId != ID) return false;
                        break;
                    case "SkillEffect":
                        // Compares the integer value of the after-skill's configured Type with the
                        // config value; when From has no after-attack for this id, the entry
                        // passes.
                        var afterAtk = From.GetAfterAtk(AfterSkillId);
                        if (afterAtk != null && (int)afterAtk.AfterSkillConf.Type != ID) return false;
                        break;
                }
            }
            return true;
        }
        protected bool BuffCheck()
        {
            if (BuffId == 0) return true;
            foreach (var item in BuffArgs)
            {
                var Key = item.Key;
                if (string.IsNullOrEmpty(Key)) continue;
                var Value = item.Value;
                // The parse result is ignored because BuffType compares the raw string; a
                // non-numeric value leaves ID at 0 for the numeric keys.
                int.TryParse(Value, out var ID);
                switch (Key)
                {
                    case "BuffID":
                        if (BuffId != ID) return false;
                        break;
                    case "BuffType":
                        // BuffType and Effect read the buff's config through FightBase; an unknown
                        // BuffId passes both.
                        var tmp = FightBase.GC.SkillBuff.Get(BuffId);
                        if (tmp != null && tmp.BuffType.ToString() != Value) return false;
                        break;
                    case "Effect":
                        var buffData = FightBase.GC.SkillBuff.Get(BuffId);
                        if (buffData != null && buffData.Effect != ID) return false;
                        break;
                    case "Succ":
                        // Succ=1 requires Succeed to be true; any other number requires it to be
                        // false.
                        if ((Succeed ? 1 : 0) != (ID == 1 ? 1 : 0)) return false;
                        break;
                    case "OverlayNum":
                        if (OverlayNum != ID) return false;
                        break;
                    // Both bounds are exclusive: OverlayNumMin=3 needs 4 or more stacks, and
                    // OverlayNumMax=5 needs 4 or fewer.
                    case "OverlayNumMin":
                        if (OverlayNum <= ID) return false;
                        break;
                    case "OverlayNumMax":
                        if (OverlayNum >= ID) return false;
                        break;
                }
            }
            return true;
        }
        protected bool FightEndCheck()
        {
            foreach (var item in FightEndArgs)
            {
                var Key = item.Key;
                if (string.IsNullOrEmpty(Key)) continue;
                var Value = item.Value;
                if (!int.TryParse(Value, out var ID))
                {
                    FightDebug.Error("事件检测参数FightEnd参数格式不对" + Key + "=" + Value);
                    continue;
                }
                switch (Key)
                {
                    case "Win":
                        // Win=1 needs a win, Win=0 needs a loss, and any other number accepts
                        // both.
                        if (!Win)
                        {
                            if (ID == 1) return false;
                        }
                        else
                        {
                            if (ID == 0) return false;
                        }
                        break;
                    case "RedDeath":
                        // The death count must exceed the value, so RedDeath=2 passes only from 3
                        // deaths up; BuleDeath works the same way on buleDeath.
                        if (FightBase.EndCmd.RedDeath <= ID) return false;
                        break;
                    case "BuleDeath":
                        if (FightBase.EndCmd.buleDeath <= ID) return false;
                        break;
                }
            }
            return true;
        }

        protected bool AddConCheck()
        {
            if (AddConArgs.Count == 0) return true;
            foreach (var item in AddConArgs)
            {
                // Entries are combined with AND. A role-scoped entry passes when at least one role
                // in its group satisfies the whole dictionary, and an empty group fails it; other
                // entries go to FightTarget.CheckCondition.
                if (IsRoleCheck(item, out var roles))
                {
                    bool hasCheck = false;
                    foreach (var role in roles)
                    {
                        if (FightTarget.RoleCheck(role, item, OwnerRole))
                        {
                            hasCheck = true;
                            break;
                        }
                    }
                    if (!hasCheck) return false;
                }
                else if (!FightTarget.CheckCondition(item, OwnerRole, FightBase)) return false;
            }
            return true;
        }

        /// <summary>
        /// Takes the role group from the first key, in dictionary order, that starts with Self,
        /// Enemy or Friend; Self matches by Rid, the others by side. Returns true even when that
        /// group is empty.
        /// </summary>
        private bool IsRoleCheck(Dictionary<string, string> args, out List<FightRole> roles)
        {
            roles = null;

            foreach (var item in args)
            {
                var key = item.Key;
                if (key.StartsWith("Self"))
                {
                    roles = FightBase.Roles.FindAll(role => role.Data.Rid == selfRid);
                }
                else if (key.StartsWith("Enemy"))
                {
                    roles = FightBase.Roles.FindAll(role => role.Data.Side == enemySide);
                }
                else if (key.StartsWith("Friend"))
                {
                    roles = FightBase.Roles.FindAll(role => role.Data.Side == friendSide);
                }
                if (roles != null) return true;
            }
            return false;
        }

        /// <summary>
        /// Fires Handler with no checks; only the config Init overloads set Handler.
        /// </summary>
        public void OnEvent(ISkill skill)
        {
            Handler(skill);
        }

        /// <summary>
        /// Clears only the per-emit fields; configuration, handlers, side data and Win are kept.
        /// </summary>
        public void Reset()
        {
            From = null;
            Target = null;
            MainSkillId = 0;
            AfterSkillId = 0;
            BuffId = 0;
            Succeed = false;
            OverlayNum = 0;
            DpsValue = 0;
            ProType = 0;
        }
    }
}
