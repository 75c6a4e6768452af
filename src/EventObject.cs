using cfg.Game;

namespace HotUpdateScripts
{
    public class FightEventer
    {
        FightBase FightBase;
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

        public FightEventer(FightBase fightBase)
        {
            FightBase = fightBase;
        }

        public EventChecker Register(FightEventType type, System.Action<EventChecker, ISkill> customHander)
        {
            EventChecker eventChecker = null;
            switch (type)
            {
                case FightEventType.None:
                    break;
                case FightEventType.FightStart:
                    eventChecker = OnFightStart.On(customHander);
                    break;
                case FightEventType.RoundStart:
                    eventChecker = OnRoundStart.On(customHander);
                    break;
                case FightEventType.SkillStart:
                    eventChecker = OnSkillStart.On(customHander);
                    break;
                case FightEventType.BeforeDamage:
                    eventChecker = OnPreDamage.On(customHander);
                    break;
                case FightEventType.BeforeBuffAdd:
                    eventChecker = OnPreAddBuff.On(customHander);
                    break;
                case FightEventType.BeforeBuffDel:
                    eventChecker = OnPreRemoveBuff.On(customHander);
                    break;
                case FightEventType.BeforeTherapy:
                    eventChecker = OnPreTre.On(customHander);
                    break;
                case FightEventType.NormalDmg:
                    eventChecker = OnNormalDmg.On(customHander);
                    break;
                case FightEventType.LostHold:
                    eventChecker = OnLostHold.On(customHander);
                    break;
                case FightEventType.CriCal:
                    eventChecker = OnCriCal.On(customHander);
                    break;
                case FightEventType.UnderStand:
                    eventChecker = OnUnderStand.On(customHander);
                    break;
                case FightEventType.CalcDmgEffect:
                    eventChecker = OnCalcDmgEffect.On(customHander);
                    break;
                case FightEventType.LostShield:
                    eventChecker = OnLostShield.On(customHander);
                    break;
                case FightEventType.DeathDmg:
                    eventChecker = OnDeathDmg.On(customHander);
                    break;
                case FightEventType.Kill:
                    eventChecker = OnKill.On(customHander);
                    break;
                case FightEventType.Damage:
                    eventChecker = OnDamage.On(customHander);
                    break;
                case FightEventType.TherapyEnd:
                    eventChecker = OnTreEnd.On(customHander);
                    break;
                case FightEventType.BuffEndDel:
                    eventChecker = OnRemoveBuffEnd.On(customHander);
                    break;
                case FightEventType.BuffEndAdd:
                    eventChecker = OnAddBuffEnd.On(customHander);
                    break;
                case FightEventType.SkillEnd:
                    eventChecker = OnSkillEnd.On(customHander);
                    break;
                case FightEventType.RoundEnd:
                    eventChecker = OnRoundEnd.On(customHander);
                    break;
                case FightEventType.ShieldEnd:
                    eventChecker = OnShieldEnd.On(customHander);
                    break;
                case FightEventType.CurHpChange:
                    eventChecker = OnCurHpChange.On(customHander);
                    break;
                case FightEventType.RoleProChange:
                    eventChecker = OnRoleProChange.On(customHander);
                    break;
                case FightEventType.FightEnd:
                    eventChecker = OnFightEnd.On(customHander);
                    break;
                case FightEventType.WaitInputSkill:
                    eventChecker = OnWaitInputSkill.On(customHander);
                    break;
            }
            if (eventChecker != null)
                eventChecker.SetValue(FightBase, type);
            else
                FightDebug.Error($"注册事件{type}失败");
            return eventChecker;
        }
        //监听全局事件
        public EventChecker Register(FightGlobalEventData cfg, System.Action<ISkill> hander)
        {
            EventChecker eventChecker = null;
            switch (cfg.When)
            {
                case FightEventType.None:
                    break;
                case FightEventType.FightStart:
                    eventChecker = OnFightStart.On(cfg, hander);
                    break;
                case FightEventType.RoundStart:
                    eventChecker = OnRoundStart.On(cfg, hander);
                    break;
                case FightEventType.SkillStart:
                    eventChecker = OnSkillStart.On(cfg, hander);
                    break;
                case FightEventType.BeforeDamage:
                    eventChecker = OnPreDamage.On(cfg, hander);
                    break;
                case FightEventType.BeforeBuffAdd:
                    eventChecker = OnPreAddBuff.On(cfg, hander);
                    break;
                case FightEventType.BeforeBuffDel:
                    eventChecker = OnPreRemoveBuff.On(cfg, hander);
                    break;
                case FightEventType.BeforeTherapy:
                    eventChecker = OnPreTre.On(cfg, hander);
                    break;
                case FightEventType.NormalDmg:
                    eventChecker = OnNormalDmg.On(cfg, hander);
                    break;
                case FightEventType.LostHold:
                    eventChecker = OnLostHold.On(cfg, hander);
                    break;
                case FightEventType.CriCal:
                    eventChecker = OnCriCal.On(cfg, hander);
                    break;
                case FightEventType.UnderStand:
                    eventChecker = OnUnderStand.On(cfg, hander);
                    break;
                case FightEventType.CalcDmgEffect:
                    eventChecker = OnCalcDmgEffect.On(cfg, hander);
                    break;
                case FightEventType.LostShield:
                    eventChecker = OnLostShield.On(cfg, hander);
                    break;
                case FightEventType.DeathDmg:
                    eventChecker = OnDeathDmg.On(cfg, hander);
                    break;
                case FightEventType.Kill:
                    eventChecker = OnKill.On(cfg, hander);
                    break;
                case FightEventType.Damage:
                    eventChecker = OnDamage.On(cfg, hander);
                    break;
                case FightEventType.TherapyEnd:
                    eventChecker = OnTreEnd.On(cfg, hander);
                    break;
                case FightEventType.BuffEndDel:
                    eventChecker = OnRemoveBuffEnd.On(cfg, hander);
                    break;
                case FightEventType.BuffEndAdd:
                    eventChecker = OnAddBuffEnd.On(cfg, hander);
                    break;
                case FightEventType.SkillEnd:
                    eventChecker = OnSkillEnd.On(cfg, hander);
                    break;
                case FightEventType.RoundEnd:
                    eventChecker = OnRoundEnd.On(cfg, hander);
                    break;
                case FightEventType.ShieldEnd:
                    eventChecker = OnShieldEnd.On(cfg, hander);
                    break;
                case FightEventType.CurHpChange:
                    eventChecker = OnCurHpChange.On(cfg, hander);
                    break;
                case FightEventType.RoleProChange:
                    eventChecker = OnRoleProChange.On(cfg, hander);
                    break;
                case FightEventType.FightEnd:
                    eventChecker = OnFightEnd.On(cfg, hander);
                    break;
                case FightEventType.WaitInputSkill:
                    eventChecker = OnWaitInputSkill.On(cfg, hander);
                    break;
            }
            if (eventChecker != null)
                eventChecker.SetValue(FightBase, cfg.When);
            else
                FightDebug.Error($"注册事件{cfg.When}失败");
            return eventChecker;
        }
        //监听角色被动
        public EventChecker Register(SkillPassiveData cfg, System.Func<bool> preEmitCheck, System.Action<ISkill> hander, FightRole role)
        {
            EventChecker eventChecker = null;
            switch (cfg.When)
            {
                case FightEventType.None:
                    break;
                case FightEventType.FightStart:
                    eventChecker = OnFightStart.On(cfg, preEmitCheck, hander, role);
                    break;
                case FightEventType.RoundStart:
                    eventChecker = OnRoundStart.On(cfg, preEmitCheck, hander, role);
                    break;
                case FightEventType.SkillStart:
                    eventChecker = OnSkillStart.On(cfg, preEmitCheck, hander, role);
                    break;
                case FightEventType.BeforeDamage:
                    eventChecker = OnPreDamage.On(cfg, preEmitCheck, hander, role);
                    break;
                case FightEventType.BeforeBuffAdd:
                    eventChecker = OnPreAddBuff.On(cfg, preEmitCheck, hander, role);
                    break;
                case FightEventType.BeforeBuffDel:
                    eventChecker = OnPreRemoveBuff.On(cfg, preEmitCheck, hander, role);
                    break;
                case FightEventType.BeforeTherapy:
                    eventChecker = OnPreTre.On(cfg, preEmitCheck, hander, role);
                    break;
                case FightEventType.NormalDmg:
                    eventChecker = OnNormalDmg.On(cfg, preEmitCheck, hander, role);
                    break;
                case FightEventType.LostHold:
                    eventChecker = OnLostHold.On(cfg, preEmitCheck, hander, role);
                    break;
                case FightEventType.CriCal:
                    eventChecker = OnCriCal.On(cfg, preEmitCheck, hander, role);
                    break;
                case FightEventType.UnderStand:
                    eventChecker = OnUnderStand.On(cfg, preEmitCheck, hander, role);
                    break;
                case FightEventType.CalcDmgEffect:
                    eventChecker = OnCalcDmgEffect.On(cfg, preEmitCheck, hander, role);
                    break;
                case FightEventType.LostShield:
                    eventChecker = OnLostShield.On(cfg, preEmitCheck, hander, role);
                    break;
                case FightEventType.DeathDmg:
                    eventChecker = OnDeathDmg.On(cfg, preEmitCheck, hander, role);
                    break;
                case FightEventType.Kill:
                    eventChecker = OnKill.On(cfg, preEmitCheck, hander, role);
                    break;
                case FightEventType.Damage:
                    eventChecker = OnDamage.On(cfg, preEmitCheck, hander, role);
                    break;
                case FightEventType.TherapyEnd:
                    eventChecker = OnTreEnd.On(cfg, preEmitCheck, hander, role);
                    break;
                case FightEventType.BuffEndDel:
                    eventChecker = OnRemoveBuffEnd.On(cfg, preEmitCheck, hander, role);
                    break;
                case FightEventType.BuffEndAdd:
                    eventChecker = OnAddBuffEnd.On(cfg, preEmitCheck, hander, role);
                    break;
                case FightEventType.SkillEnd:
                    eventChecker = OnSkillEnd.On(cfg, preEmitCheck, hander, role);
                    break;
                case FightEventType.RoundEnd:
                    eventChecker = OnRoundEnd.On(cfg, preEmitCheck, hander, role);
                    break;
                case FightEventType.ShieldEnd:
                    eventChecker = OnShieldEnd.On(cfg, preEmitCheck, hander, role);
                    break;
                case FightEventType.CurHpChange:
                    eventChecker = OnCurHpChange.On(cfg, preEmitCheck, hander, role);
                    break;
                case FightEventType.RoleProChange:
                    eventChecker = OnRoleProChange.On(cfg, preEmitCheck, hander, role);
                    break;
                case FightEventType.FightEnd:
                    eventChecker = OnFightEnd.On(cfg, preEmitCheck, hander, role);
                    break;
                case FightEventType.WaitInputSkill:
                    eventChecker = OnWaitInputSkill.On(cfg, preEmitCheck, hander, role);
                    break;
            }
            if (eventChecker != null)
                eventChecker.SetValue(FightBase, cfg.When);
            else
                FightDebug.Error($"注册事件{cfg.When}失败");
            return eventChecker;
        }

        public void UnRegister(EventChecker checker)
        {
            switch (checker.EventType)
            {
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
        public void Emit(FightRole from, FightRole to, int afterSkillId, ISkill skill)
        {
            ForEach((e) => { e.SetEventParam(from, to, afterSkillId, skill); });
        }
    }

    //加Buff前
    public class OnPreAddBuff : Eventer<OnPreAddBuffChecker>
    {
        public void Emit(FightRole from, FightRole to, int buffId, int afterSkillId, ISkill skill)
        {
            ForEach((e) => { e.SetEventParam(from, to, buffId, afterSkillId, skill); });
        }
    }
    public class OnPreAddBuffChecker : EventChecker
    {
        public void SetEventParam(FightRole from, FightRole to, int buffId, int afterSkillId, ISkill skill)
        {
            From = from;
            Target = to;
            BuffId = buffId;
            AfterSkillId = afterSkillId;
            Succeed = true;
            var afterAtk = From.GetAfterAtk(afterSkillId);
            if (afterAtk != null)
            {
                var atk = afterAtk.GetMainSkill();
                MainSkillId = atk == null ? 0 : atk.SkillConf.Id;
            }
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

        protected override bool OnCheck()
        {
            if (!FightEndCheck()) return false;
            return true;
        }

    }
}
