/*
 * Minimal skill type passed to passive callbacks, carrying only its owning role.
 */
namespace HotUpdateScripts
{
    public class ISkill
    {
        public FightRole OwnerRole;
    }
}
