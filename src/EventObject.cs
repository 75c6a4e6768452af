/*
 * Routes fight events to their listeners. FightEventer owns one Eventer per event type, and each
 * Register overload picks the Eventer by FightEventType, creates a checker through its On method
 * and binds the fight and type with SetValue. UnRegister uses the type stored on the checker to
 * remove it from that same Eventer. Game code raises an event by calling Emit on the matching
 * field. Emit passes its arguments to each checker's SetEventParam, which fills the per-emit
 * fields and calls Check. Several event classes reuse another class's Emit and checker type
 * through inheritance but keep their own listener lists.
 */
using cfg.Game;

namespace HotUpdateScripts
{
    public class FightEventer
    {
        FightBase FightBase;
        /// <summary>
        /// Each field is a separate listener list, so one type's Emit never runs a checker
        /// registered under another type, even when the two classes share an Emit signature.
        /// </summary>
        public OnFightStart OnFightStart = new OnFightStart();
        public OnRoundStart OnRoundStart = new OnRoundStart();
        public OnSkillStart OnSkillStart = new OnSkillStart();
        public OnPreDamage OnPreDamage = new OnPreDamage();
        public OnPreAddBuff OnPreAddBuff = new OnPreAddBuff();
        public OnPreRemoveBuff OnPreRemoveBuff = new OnPreRemoveBuff();
        public OnPreTre OnPreTre = new OnPreTre();
        public OnNormalDmg OnNormalDmg = new OnNormalDmg();
        public OnLostHold OnLostHold = new OnLostHold();
        public OnCriCal OnCriCal = new OnCriCal();
        public OnUnderStand OnUnderStand = new OnUnderStand();
        public OnCalcDmgEffect OnCalcDmgEffect = new OnCalcDmgEffect();
        public OnLostShield OnLostShield = new OnLostShield();
        public OnDeathDmg OnDeathDmg = new OnDeathDmg();
        public OnKill OnKill = new OnKill();
        public OnDamage OnDamage = new OnDamage();
        public OnTreEnd OnTreEnd = new OnTreEnd();
        public OnRemoveBuffEnd OnRemoveBuffEnd = new OnRemoveBuffEnd();
        public OnAddBuffEnd OnAddBuffEnd = new OnAddBuffEnd();
        public OnSkillEnd OnSkillEnd = new OnSkillEnd();
        public OnRoundEnd OnRoundEnd = new OnRoundEnd();
        public OnShieldEnd OnShieldEnd = new OnShieldEnd();
        public OnCurHpChange OnCurHpChange = new OnCurHpChange();
        public OnRoleProChange OnRoleProChange = new OnRoleProChange();
        public OnFightEnd OnFightEnd = new OnFightEnd();
        public OnWaitInputSkill OnWaitInputSkill = new OnWaitInputSkill();

        /// <summary>
        /// Every checker receives this fight through SetValue at registration.
        /// </summary>
        public FightEventer(FightBase fightBase)
        {
            FightBase = fightBase;
        }

        /// <summary>
        /// Custom-handler registration: the returned checker runs customHandler on every emit of
        /// the type, with no config conditions. All four switches in this class must map each type
        /// to the same field; otherwise UnRegister looks in the wrong list, logs an error and
        /// leaves the checker registered.
        /// </summary>
        public EventChecker Register(FightEventType type, System.Action<EventChecker, ISkill> customHandler)
        {
            EventChecker eventChecker = null;
            switch (type)
            {
                // None, and any type without a case, leaves the result null; that is logged and
                // the null is returned to the caller.
                case FightEventType.None:
                    break;
                case FightEventType.FightStart:
                    eventChecker = OnFightStart.On(customHandler);
                    break;
                case FightEventType.RoundStart:
                    eventChecker = OnRoundStart.On(customHandler);
                    break;
                case FightEventType.SkillStart:
                    eventChecker = OnSkillStart.On(customHandler);
                    break;
                // Enum names and field names differ here and below: BeforeDamage goes to
                // OnPreDamage, BeforeTherapy to OnPreTre, and TherapyEnd to OnTreEnd.
                case FightEventType.BeforeDamage:
                    eventChecker = OnPreDamage.On(customHandler);
                    break;
                case FightEventType.BeforeBuffAdd:
                    eventChecker = OnPreAddBuff.On(customHandler);
                    break;
                case FightEventType.BeforeBuffDel:
                    eventChecker = OnPreRemoveBuff.On(customHandler);
                    break;
                case FightEventType.BeforeTherapy:
                    eventChecker = OnPreTre.On(customHandler);
                    break;
                case FightEventType.NormalDmg:
                    // OnNormalDmg inherits OnPreDamage, so this creates the same checker type as
                    // BeforeDamage but adds it to a separate list.
                    eventChecker = OnNormalDmg.On(customHandler);
                    break;
                case FightEventType.LostHold:
                    eventChecker = OnLostHold.On(customHandler);
                    break;
                case FightEventType.CriCal:
                    eventChecker = OnCriCal.On(customHandler);
                    break;
                case FightEventType.UnderStand:
                    eventChecker = OnUnderStand.On(customHandler);
                    break;
                case FightEventType.CalcDmgEffect:
                    eventChecker = OnCalcDmgEffect.On(customHandler);
                    break;
                case FightEventType.LostShield:
                    eventChecker = OnLostShield.On(customHandler);
                    break;
                case FightEventType.DeathDmg:
                    eventChecker = OnDeathDmg.On(customHandler);
                    break;
                case FightEventType.Kill:
                    eventChecker = OnKill.On(customHandler);
                    break;
                case FightEventType.Damage:
                    eventChecker = OnDamage.On(customHandler);
                    break;
                case FightEventType.TherapyEnd:
                    eventChecker = OnTreEnd.On(customHandler);
                    break;
                // BuffEndDel uses OnRemoveBuffEnd, and BuffEndAdd uses OnAddBuffEnd, which shares
                // OnRemoveBuffEnd's Emit but keeps its own list.
                case FightEventType.BuffEndDel:
                    eventChecker = OnRemoveBuffEnd.On(customHandler);
                    break;
                case FightEventType.BuffEndAdd:
                    eventChecker = OnAddBuffEnd.On(customHandler);
                    break;
                case FightEventType.SkillEnd:
                    eventChecker = OnSkillEnd.On(customHandler);
                    break;
                case FightEventType.RoundEnd:
                    eventChecker = OnRoundEnd.On(customHandler);
                    break;
                case FightEventType.ShieldEnd:
                    eventChecker = OnShieldEnd.On(customHandler);
                    break;
                case FightEventType.CurHpChange:
                    eventChecker = OnCurHpChange.On(customHandler);
                    break;
                case FightEventType.RoleProChange:
                    eventChecker = OnRoleProChange.On(customHandler);
                    break;
                case FightEventType.FightEnd:
                    // FightEnd checkers skip the role, skill and buff conditions and evaluate the
                    // FightEnd conditions instead.
                    eventChecker = OnFightEnd.On(customHandler);
                    break;
                case FightEventType.WaitInputSkill:
                    eventChecker = OnWaitInputSkill.On(customHandler);
                    break;
            }
            // SetValue runs after On, so the checker's EventType equals the switch value that
            // chose its list; UnRegister depends on that.
            if (eventChecker != null)
                eventChecker.SetValue(FightBase, type);
            else
                FightDebug.Error($"注册事件{type}失败");
            return eventChecker;
        }
        //监听全局事件
        public EventChecker Register(FightGlobalEventData cfg, System.Action<ISkill> handler)
        {
            // Routes on cfg.When. The checker gets the config's conditions, treats side 1 as
            // friend and has no owner role; Handler runs only when every condition passes.
            EventChecker eventChecker = null;
            switch (cfg.When)
            {
                case FightEventType.None:
                    break;
                case FightEventType.FightStart:
                    eventChecker = OnFightStart.On(cfg, handler);
                    break;
                case FightEventType.RoundStart:
                    eventChecker = OnRoundStart.On(cfg, handler);
                    break;
                case FightEventType.SkillStart:
                    eventChecker = OnSkillStart.On(cfg, handler);
                    break;
                case FightEventType.BeforeDamage:
                    eventChecker = OnPreDamage.On(cfg, handler);
                    break;
                case FightEventType.BeforeBuffAdd:
                    eventChecker = OnPreAddBuff.On(cfg, handler);
                    break;
                case FightEventType.BeforeBuffDel:
                    eventChecker = OnPreRemoveBuff.On(cfg, handler);
                    break;
                case FightEventType.BeforeTherapy:
                    eventChecker = OnPreTre.On(cfg, handler);
                    break;
                case FightEventType.NormalDmg:
                    eventChecker = OnNormalDmg.On(cfg, handler);
                    break;
                case FightEventType.LostHold:
                    eventChecker = OnLostHold.On(cfg, handler);
                    break;
                case FightEventType.CriCal:
                    eventChecker = OnCriCal.On(cfg, handler);
                    break;
                case FightEventType.UnderStand:
                    eventChecker = OnUnderStand.On(cfg, handler);
                    break;
                case FightEventType.CalcDmgEffect:
                    eventChecker = OnCalcDmgEffect.On(cfg, handler);
                    break;
                case FightEventType.LostShield:
                    eventChecker = OnLostShield.On(cfg, handler);
                    break;
                case FightEventType.DeathDmg:
                    eventChecker = OnDeathDmg.On(cfg, handler);
                    break;
                case FightEventType.Kill:
                    eventChecker = OnKill.On(cfg, handler);
                    break;
                case FightEventType.Damage:
                    eventChecker = OnDamage.On(cfg, handler);
                    break;
                case FightEventType.TherapyEnd:
                    eventChecker = OnTreEnd.On(cfg, handler);
                    break;
                case FightEventType.BuffEndDel:
                    eventChecker = OnRemoveBuffEnd.On(cfg, handler);
                    break;
                case FightEventType.BuffEndAdd:
                    eventChecker = OnAddBuffEnd.On(cfg, handler);
                    break;
                case FightEventType.SkillEnd:
                    eventChecker = OnSkillEnd.On(cfg, handler);
                    break;
                case FightEventType.RoundEnd:
                    eventChecker = OnRoundEnd.On(cfg, handler);
                    break;
                case FightEventType.ShieldEnd:
                    eventChecker = OnShieldEnd.On(cfg, handler);
                    break;
                case FightEventType.CurHpChange:
                    eventChecker = OnCurHpChange.On(cfg, handler);
                    break;
                case FightEventType.RoleProChange:
                    eventChecker = OnRoleProChange.On(cfg, handler);
                    break;
                case FightEventType.FightEnd:
                    // Only global configs carry FightEnd conditions, so fight results are tested
                    // only for checkers registered through this overload.
                    eventChecker = OnFightEnd.On(cfg, handler);
                    break;
                case FightEventType.WaitInputSkill:
                    eventChecker = OnWaitInputSkill.On(cfg, handler);
                    break;
            }
            // A null result means cfg.When has no listener list here; apart from the null return,
            // the error log is the only signal.
            if (eventChecker != null)
                eventChecker.SetValue(FightBase, cfg.When);
            else
                FightDebug.Error($"注册事件{cfg.When}失败");
            return eventChecker;
        }
        //监听角色被动
        public EventChecker Register(SkillPassiveData cfg, System.Func<bool> preEmitCheck, System.Action<ISkill> handler, FightRole role)
        {
            // Passive registration: the role's side and Rid drive the Self, Friend and Enemy
            // conditions, and preEmitCheck runs before any config check on each emit.
            EventChecker eventChecker = null;
            switch (cfg.When)
            {
                case FightEventType.None:
                    break;
                case FightEventType.FightStart:
                    eventChecker = OnFightStart.On(cfg, preEmitCheck, handler, role);
                    break;
                case FightEventType.RoundStart:
                    eventChecker = OnRoundStart.On(cfg, preEmitCheck, handler, role);
                    break;
                case FightEventType.SkillStart:
                    eventChecker = OnSkillStart.On(cfg, preEmitCheck, handler, role);
                    break;
                case FightEventType.BeforeDamage:
                    eventChecker = OnPreDamage.On(cfg, preEmitCheck, handler, role);
                    break;
                case FightEventType.BeforeBuffAdd:
                    eventChecker = OnPreAddBuff.On(cfg, preEmitCheck, handler, role);
                    break;
                case FightEventType.BeforeBuffDel:
                    eventChecker = OnPreRemoveBuff.On(cfg, preEmitCheck, handler, role);
                    break;
                case FightEventType.BeforeTherapy:
                    eventChecker = OnPreTre.On(cfg, preEmitCheck, handler, role);
                    break;
                case FightEventType.NormalDmg:
                    eventChecker = OnNormalDmg.On(cfg, preEmitCheck, handler, role);
                    break;
                case FightEventType.LostHold:
                    eventChecker = OnLostHold.On(cfg, preEmitCheck, handler, role);
                    break;
                case FightEventType.CriCal:
                    eventChecker = OnCriCal.On(cfg, preEmitCheck, handler, role);
                    break;
                case FightEventType.UnderStand:
                    eventChecker = OnUnderStand.On(cfg, preEmitCheck, handler, role);
                    break;
                case FightEventType.CalcDmgEffect:
                    eventChecker = OnCalcDmgEffect.On(cfg, preEmitCheck, handler, role);
                    break;
                case FightEventType.LostShield:
                    eventChecker = OnLostShield.On(cfg, preEmitCheck, handler, role);
                    break;
                case FightEventType.DeathDmg:
                    eventChecker = OnDeathDmg.On(cfg, preEmitCheck, handler, role);
                    break;
                case FightEventType.Kill:
                    eventChecker = OnKill.On(cfg, preEmitCheck, handler, role);
                    break;
                case FightEventType.Damage:
                    eventChecker = OnDamage.On(cfg, preEmitCheck, handler, role);
                    break;
                case FightEventType.TherapyEnd:
                    eventChecker = OnTreEnd.On(cfg, preEmitCheck, handler, role);
                    break;
                case FightEventType.BuffEndDel:
                    eventChecker = OnRemoveBuffEnd.On(cfg, preEmitCheck, handler, role);
                    break;
                case FightEventType.BuffEndAdd:
                    eventChecker = OnAddBuffEnd.On(cfg, preEmitCheck, handler, role);
                    break;
                case FightEventType.SkillEnd:
                    eventChecker = OnSkillEnd.On(cfg, preEmitCheck, handler, role);
                    break;
                case FightEventType.RoundEnd:
                    eventChecker = OnRoundEnd.On(cfg, preEmitCheck, handler, role);
                    break;
                case FightEventType.ShieldEnd:
                    eventChecker = OnShieldEnd.On(cfg, preEmitCheck, handler, role);
                    break;
                case FightEventType.CurHpChange:
                    eventChecker = OnCurHpChange.On(cfg, preEmitCheck, handler, role);
                    break;
                case FightEventType.RoleProChange:
                    eventChecker = OnRoleProChange.On(cfg, preEmitCheck, handler, role);
                    break;
                case FightEventType.FightEnd:
                    // A passive FightEnd listener has empty FightEnd conditions, so only
                    // preEmitCheck and its AddCon entries decide whether it fires.
                    eventChecker = OnFightEnd.On(cfg, preEmitCheck, handler, role);
                    break;
                case FightEventType.WaitInputSkill:
                    eventChecker = OnWaitInputSkill.On(cfg, preEmitCheck, handler, role);
                    break;
            }
            if (eventChecker != null)
                eventChecker.SetValue(FightBase, cfg.When);
            else
                FightDebug.Error($"注册事件{cfg.When}失败");
            return eventChecker;
        }

        /// <summary>
        /// Off logs an error when the checker is not in the chosen list, for example when it was
        /// already removed.
        /// </summary>
        public void UnRegister(EventChecker checker)
        {
            switch (checker.EventType)
            {
                // None has no list, so a checker with that type is left alone and nothing is
                // logged.
                case FightEventType.None:
                    break;
                case FightEventType.FightStart:
                    OnFightStart.Off(checker);
                    break;
                case FightEventType.RoundStart:
                    OnRoundStart.Off(checker);
                    break;
                case FightEventType.SkillStart:
                    OnSkillStart.Off(checker);
                    break;
                case FightEventType.BeforeDamage:
                    OnPreDamage.Off(checker);
                    break;
                case FightEventType.BeforeBuffAdd:
                    OnPreAddBuff.Off(checker);
                    break;
                case FightEventType.BeforeBuffDel:
                    OnPreRemoveBuff.Off(checker);
                    break;
                case FightEventType.BeforeTherapy:
                    OnPreTre.Off(checker);
                    break;
                case FightEventType.NormalDmg:
                    OnNormalDmg.Off(checker);
                    break;
                case FightEventType.LostHold:
                    OnLostHold.Off(checker);
                    break;
                case FightEventType.CriCal:
                    OnCriCal.Off(checker);
                    break;
                case FightEventType.UnderStand:
                    OnUnderStand.Off(checker);
                    break;
                case FightEventType.CalcDmgEffect:
                    OnCalcDmgEffect.Off(checker);
                    break;
                case FightEventType.LostShield:
                    OnLostShield.Off(checker);
                    break;
                case FightEventType.DeathDmg:
                    OnDeathDmg.Off(checker);
                    break;
                case FightEventType.Kill:
                    OnKill.Off(checker);
                    break;
                case FightEventType.Damage:
                    OnDamage.Off(checker);
                    break;
                case FightEventType.TherapyEnd:
                    OnTreEnd.Off(checker);
                    break;
                case FightEventType.BuffEndDel:
                    OnRemoveBuffEnd.Off(checker);
                    break;
                case FightEventType.BuffEndAdd:
                    OnAddBuffEnd.Off(checker);
                    break;
                case FightEventType.SkillEnd:
                    OnSkillEnd.Off(checker);
                    break;
                case FightEventType.RoundEnd:
                    OnRoundEnd.Off(checker);
                    break;
                case FightEventType.ShieldEnd:
                    OnShieldEnd.Off(checker);
                    break;
                case FightEventType.CurHpChange:
                    OnCurHpChange.Off(checker);
                    break;
                case FightEventType.RoleProChange:
                    OnRoleProChange.Off(checker);
                    break;
                case FightEventType.FightEnd:
                    OnFightEnd.Off(checker);
                    break;
                case FightEventType.WaitInputSkill:
                    OnWaitInputSkill.Off(checker);
                    break;
            }
        }
        public void Clear()
        {

        }
    }

    //战斗开始事件
    public class OnFightStart : Eventer<OnFightStartChecker>
    {
        /// <summary>
        /// Fight start carries no parameters, so every check in OnCheck passes; only preCheck and
        /// the AddCon conditions decide whether a checker fires.
        /// </summary>
        public void Emit()
        {
            ForEach((e) => { e.SetEventParam(); });
        }
    }
    public class OnFightStartChecker : EventChecker
    {
        public void SetEventParam()
        {
            Check();
        }
    }

    //技能开始伤害结算时事件
    public class OnPreDamage : Eventer<OnPreDamageChecker>
    {
        /// <summary>
        /// OnNormalDmg, OnLostHold, OnCriCal, OnCalcDmgEffect, OnLostShield, OnDeathDmg and OnKill
        /// all inherit this method and its checker type.
        /// </summary>
        public void Emit(FightRole from, FightRole to, int afterSkillId, ISkill skill)
        {
            ForEach((e) => { e.SetEventParam(from, to, afterSkillId, skill); });
        }
    }

    //加Buff前
    public class OnPreAddBuff : Eventer<OnPreAddBuffChecker>
    {
        /// <summary>
        /// buffId and afterSkillId let the checker test both the buff and the after-skill that
        /// applies it.
        /// </summary>
        public void Emit(FightRole from, FightRole to, int buffId, int afterSkillId, ISkill skill)
        {
            ForEach((e) => { e.SetEventParam(from, to, buffId, afterSkillId, skill); });
        }
    }
    public class OnPreAddBuffChecker : EventChecker
    {
        public void SetEventParam(FightRole from, FightRole to, int buffId, int afterSkillId, ISkill skill)
        {
            // from must not be null, because it is dereferenced below to resolve the main skill.
            From = from;
            Target = to;
            BuffId = buffId;
            AfterSkillId = afterSkillId;
            // Always true for this event, so with a nonzero buffId a BuffCheck Succ entry passes
            // here only when its value is 1.
            Succeed = true;
            // MainSkillId comes from the after-attack's main skill config id. With no after-attack
            // it stays 0 from the previous Reset, and a null main skill also gives 0; either way
            // MainSkillCheck is skipped.
            var afterAtk = From.GetAfterAtk(afterSkillId);
            if (afterAtk != null)
            {
                var atk = afterAtk.GetMainSkill();
                MainSkillId = atk == null ? 0 : atk.SkillConf.Id;
            }
            // skill goes through to Handler or the custom handler; no condition uses it.
            Check(skill);
        }
    }

    //普通攻击
    public class OnNormalDmg : OnPreDamage
    { }

    //脱手
    public class OnLostHold : OnPreDamage
    { }

    //暴击
    public class OnCriCal : OnPreDamage
    { }

    //计算伤害减伤
    public class OnCalcDmgEffect : OnPreDamage
    { }

    //失去护盾
    public class OnLostShield : OnPreDamage
    { }

    //死亡对目标附加伤害
    public class OnDeathDmg : OnPreDamage
    { }

    //击杀目标
    public class OnKill : OnPreDamage
    { }

    //伤害后
    public class OnDamage : Eventer<OnDamageChecker>
    {
        /// <summary>
        /// dps is stored in DpsValue, which no check in EventChecker reads; a custom handler can
        /// read it before Reset clears it.
        /// </summary>
        public void Emit(FightRole from, FightRole to, float dps, int afterSkillId, ISkill skill)
        {
            ForEach((e) => { e.SetEventParam(from, to, dps, afterSkillId, skill); });
        }
    }
    public class OnDamageChecker : EventChecker
    {
        public void SetEventParam(FightRole from, FightRole to, float dps, int afterSkillId, ISkill skill)
        {
            From = from;
            Target = to;
            DpsValue = dps;
            AfterSkillId = afterSkillId;
            // Resolves the main skill the same way as OnPreAddBuffChecker. BuffId is never set
            // here, so BuffCheck passes.
            var afterAtk = From.GetAfterAtk(afterSkillId);
            if (afterAtk != null)
            {
                var atk = afterAtk.GetMainSkill();
                MainSkillId = atk == null ? 0 : atk.SkillConf.Id;
            }
            Check(skill);
        }
    }

    //Buff添加后
    public class OnAddBuffEnd : OnRemoveBuffEnd { }

    //血量变化
    public class OnCurHpChange : Eventer<OnCurHpChangeChecker>
    {
        /// <summary>
        /// Only the source and target are supplied, so the skill and buff conditions pass and the
        /// From and Target role checks decide.
        /// </summary>
        public void Emit(FightRole from, FightRole to, ISkill skill)
        {
            ForEach((e) => { e.SetEventParam(from, to, skill); });
        }
    }
    public class OnCurHpChangeChecker : EventChecker
    {
        public void SetEventParam(FightRole from, FightRole to, ISkill skill)
        {
            From = from;
            Target = to;
            Check(skill);
        }
    }

    //战斗结束
    public class OnFightEnd : Eventer<OnFightEndChecker>
    {
        /// <summary>
        /// win is copied into each checker's Win before checking, and Handler receives a null
        /// skill.
        /// </summary>
        public void Emit(bool win)
        {
            ForEach((e) => { e.SetEventParam(win); });
        }
    }
    public class OnFightEndChecker : EventChecker
    {
        public void SetEventParam(bool win)
        {
            Win = win;
            Check(null);
        }

        /// <summary>
        /// Replaces the role, skill and buff checks entirely with FightEndCheck; Check still runs
        /// preCheck before it and AddConCheck after it.
        /// </summary>
        protected override bool OnCheck()
        {
            if (!FightEndCheck()) return false;
            return true;
        }

    }
}
