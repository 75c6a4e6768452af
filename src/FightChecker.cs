/*
 * Pairs event emitters with checkers. Each Emit hands its arguments to every checker that ForEach
 * visits. Each checker's SetEventParam copies them into its EventChecker fields before calling
 * Check, so Check reads the current event's values. Checkers tied to an after-attack look it up on
 * the source role to fill MainSkillId. Several empty classes derive from another event type,
 * reusing its Emit signature and checker type while remaining distinct types, such as round end
 * from round start.
 */
namespace HotUpdateScripts
{
    public class OnPreDamageChecker : EventChecker
    {
        public void SetEventParam(FightRole from, FightRole to, int afterSkillId, ISkill skill)
        {
            From = from;
            Target = to;
            AfterSkillId = afterSkillId;
            // From must be set and non-null here because GetAfterAtk is called on it. MainSkillId
            // is only assigned when the after-attack is found: it becomes the main skill's config
            // id, or 0 when the after-attack has no main skill.
            var afterSkill = From.GetAfterAtk(afterSkillId);
            if (afterSkill != null)
            {
                var mainSkill = afterSkill.GetMainSkill();
                MainSkillId = mainSkill == null ? 0 : mainSkill.SkillConf.Id;
            }
            // Runs last so Check reads the fields just assigned for this event.
            Check(skill);
        }
    }

    public class OnPreRemoveBuff : Eventer<OnPreRemoveBuffChecker>
    {
        public void Emit(FightRole from, FightRole to, int buffId, int afterSkillId, ISkill skill)
        {
            // The same arguments go to each checker; each one stores them and runs its own Check.
            ForEach(e => { e.SetEventParam(from, to, buffId, afterSkillId, skill); });
        }
    }

    public class OnPreRemoveBuffChecker : EventChecker
    {
        public void SetEventParam(FightRole from, FightRole to, int buffId, int afterSkillId, ISkill skill)
        {
            From = from;
            Target = to;
            BuffId = buffId;
            AfterSkillId = afterSkillId;
            // Same lookup as in the pre-damage checker; when no after-attack is found, MainSkillId
            // is left unassigned here.
            var afterSkill = From.GetAfterAtk(afterSkillId);
            if (afterSkill != null)
            {
                var mainSkill = afterSkill.GetMainSkill();
                MainSkillId = mainSkill == null ? 0 : mainSkill.SkillConf.Id;
            }

            Check(skill);
        }
    }

    public class OnPreTre : OnPreDamage
    {
    }

    public class OnRemoveBuffEnd : Eventer<OnRemoveBuffEndChecker>
    {
        public void Emit(FightRole from, FightRole to, int buffId, bool succ, int afterSkillId, int overlapNum,
            ISkill skill)
        {
            ForEach(e => { e.SetEventParam(from, to, buffId, succ, afterSkillId, overlapNum, skill); });
        }
    }

    public class OnRemoveBuffEndChecker : EventChecker
    {
        public void SetEventParam(FightRole from, FightRole to, int buffId, bool succ, int afterSkillId,
            int overlapNum, ISkill skill)
        {
            From = from;
            Target = to;
            BuffId = buffId;
            AfterSkillId = afterSkillId;
            // Succeed and OverlayNum let a check depend on whether the removal worked and on the
            // stack count passed by the caller.
            Succeed = succ;
            OverlayNum = overlapNum;
            var afterSkill = From.GetAfterAtk(afterSkillId);
            if (afterSkill != null)
            {
                var mainSkill = afterSkill.GetMainSkill();
                MainSkillId = mainSkill == null ? 0 : mainSkill.SkillConf.Id;
            }

            Check(skill);
        }
    }

    public class OnRoleProChange : Eventer<OnRoleProChangeChecker>
    {
        public void Emit(FightRole from, int proType)
        {
            ForEach(e => { e.SetEventParam(from, proType); });
        }
    }

    public class OnRoleProChangeChecker : EventChecker
    {
        public void SetEventParam(FightRole from, int proType)
        {
            From = from;
            ProType = proType;
            // No skill is tied to a property change, so Check receives null; round start and skill
            // start do the same.
            Check(null);
        }
    }

    public class OnRoundEnd : OnRoundStart
    {
    }

    public class OnRoundStart : Eventer<OnRoundStartChecker>
    {
        public void Emit(FightRole role)
        {
            ForEach(e => { e.SetEventParam(role); });
        }
    }

    public class OnRoundStartChecker : EventChecker
    {
        public void SetEventParam(FightRole role)
        {
            From = role;
            Check(null);
        }
    }

    public class OnShieldEnd : Eventer<OnShieldEndChecker>
    {
        public void Emit(FightRole from, int buffId, ISkill skill)
        {
            ForEach(e => { e.SetEventParam(from, buffId, skill); });
        }
    }

    public class OnShieldEndChecker : EventChecker
    {
        public void SetEventParam(FightRole from, int buffId, ISkill skill)
        {
            From = from;
            BuffId = buffId;
            // A shield end carries only the source role and buff id besides the skill; Target is
            // not assigned.
            Check(skill);
        }
    }

    public class OnSkillEnd : OnSkillStart
    {
    }

    public class OnSkillStart : Eventer<OnSkillStartChecker>
    {
        public void Emit(FightRole role, int mainSkillId)
        {
            ForEach(e => { e.SetEventParam(role, mainSkillId); });
        }
    }

    public class OnSkillStartChecker : EventChecker
    {
        public void SetEventParam(FightRole role, int mainSkillId)
        {
            From = role;
            // Here MainSkillId comes straight from the caller, with no after-attack lookup.
            MainSkillId = mainSkillId;
            Check(null);
        }
    }

    public class OnTreEnd : OnDamage
    {
    }

    public class OnUnderStand : OnPreDamage
    {
    }

    public class OnWaitInputSkill : OnFightStart
    {
    }
}
