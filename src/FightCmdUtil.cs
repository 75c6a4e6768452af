/*
 * Turns battle command objects into protobuf bytes wrapped in a BattleCmd, and turns them back.
 * GetBattleCmd stores the object's runtime class name in cmdtype and its serialized bytes in
 * value. The non-generic PasreCmd reverses this by matching that name against a fixed list of
 * command classes to choose the type to deserialize. A new command class needs a case in that
 * switch, or parsing it returns null.
 */
using GameProto;
using ProtoBuf;
using System.IO;

namespace HotUpdateScripts
{
    public class FightCmdUtil
    {
        /// <summary>
        /// 序列化
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static byte[] ProtoSerialize<T>(T obj) where T : class
        {
            // Only IOException is caught, logged and turned into a null result; any other
            // exception from the serializer propagates to the caller.
            try
            {
                using MemoryStream memory = new MemoryStream();
                Serializer.Serialize(memory, obj);
                // ToArray returns a new array holding just the written bytes, so the result does
                // not depend on the stream after it is disposed.
                return memory.ToArray();
            }
            catch (IOException e)
            {
                FightDebug.Error($"[StringifyHelper] 错误：{e.Message}, {e.Data["StackTrace"]}");
                return null;
            }
        }

        /// <summary>
        /// 反序列化
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static T ProtoDeSerialize<T>(byte[] msg) where T : class
        {
            // A null payload yields null without calling the serializer. GetBattleCmd can store
            // null when serialization failed, so parsing such a command also gives null.
            if (msg == null)
            {
                return default(T);
            }
            using MemoryStream memory = new MemoryStream(msg);
            return Serializer.Deserialize<T>(memory);
        }

        public static BattleCmd GetBattleCmd(object effect)
        {
            BattleCmd cmd = new BattleCmd();
            // Type.Name gives the simple class name without namespace, which is the same string
            // nameof produces in the switch of PasreCmd.
            cmd.cmdtype = effect.GetType().Name;
            cmd.value = ProtoSerialize(effect);
            return cmd;
        }

        /// <summary>
        /// The caller chooses T; cmdtype is not checked, so a mismatched T deserializes the bytes
        /// as the wrong class.
        /// </summary>
        public static T PasreCmd<T>(BattleCmd cmd) where T : class
        {
            return ProtoDeSerialize<T>(cmd.value);
        }

        public static object PasreCmd(BattleCmd cmd)
        {
            // Each case deserializes into the class whose name was recorded by GetBattleCmd; an
            // unlisted name falls through to return null.
            switch (cmd.cmdtype)
            {
                case nameof(ComModifyOperate):
                    return ProtoDeSerialize<ComModifyOperate>(cmd.value);
                case nameof(ComStartFight):
                    return ProtoDeSerialize<ComStartFight>(cmd.value);
                case nameof(ComInitFight):
                    return ProtoDeSerialize<ComInitFight>(cmd.value);
                case nameof(ComDeleteRole):
                    return ProtoDeSerialize<ComDeleteRole>(cmd.value);
                case nameof(ComEndFight):
                    return ProtoDeSerialize<ComEndFight>(cmd.value);
                case nameof(ComStartAction):
                    return ProtoDeSerialize<ComStartAction>(cmd.value);
                case nameof(ComSkillCDAction):
                    return ProtoDeSerialize<ComSkillCDAction>(cmd.value);
                case nameof(ComStopAction):
                    return ProtoDeSerialize<ComStopAction>(cmd.value);
                case nameof(ComWaitInputSkill):
                    return ProtoDeSerialize<ComWaitInputSkill>(cmd.value);
                case nameof(ComSkillAtk):
                    return ProtoDeSerialize<ComSkillAtk>(cmd.value);
                case nameof(ComSkillAfterAtk):
                    return ProtoDeSerialize<ComSkillAfterAtk>(cmd.value);
                case nameof(ComMondifyBuff):
                    return ProtoDeSerialize<ComMondifyBuff>(cmd.value);
                case nameof(ComRebirth):
                    return ProtoDeSerialize<ComRebirth>(cmd.value);
                case nameof(ComModifyHealth):
                    return ProtoDeSerialize<ComModifyHealth>(cmd.value);
                case nameof(ComTeachTask):
                    return ProtoDeSerialize<ComTeachTask>(cmd.value);
                case nameof(ComStory):
                    return ProtoDeSerialize<ComStory>(cmd.value);
                case nameof(ComGuide):
                    return ProtoDeSerialize<ComGuide>(cmd.value);
                case nameof(ComCreateRoles):
                    return ProtoDeSerialize<ComCreateRoles>(cmd.value);
                case nameof(ComPlayEffect):
                    return ProtoDeSerialize<ComPlayEffect>(cmd.value);
                case nameof(ComEffectTips):
                    return ProtoDeSerialize<ComEffectTips>(cmd.value);
            }
            return null;
        }
    }
}
