/*
 * Static hooks that route fight logging and errors to delegates the host assigns. Log calls exist
 * only in DEBUG builds and also go to the optional logEvent listeners.
 */
using System;
using System.Diagnostics;

/// <summary>
/// 打印
/// </summary>
namespace HotUpdateScripts
{
    public static class FightDebug
    {
        /// <summary>
        /// 日志
        /// </summary>
        public static Action<string> logEvent;

        /// <summary>
        /// 实现log
        /// </summary>
        public static Action<object> logAction;

        /// <summary>
        /// 错误
        /// </summary>
        public static Action<object> errorAction;

        /// <summary>
        /// With Conditional("DEBUG"), calls to Log and the evaluation of their arguments are
        /// removed when DEBUG is not defined.
        /// </summary>
        [Conditional("DEBUG")]
        public static void Log(string log = "")
        {
            // logAction is invoked without a null check, so it must be assigned before Log runs in
            // a DEBUG build; logEvent may stay null.
            logAction(log);
            logEvent?.Invoke(log);
        }

        public static void Error(string log = "")
        {
            // Error has no Conditional attribute and runs in every build, so errorAction must
            // always be assigned.
            errorAction(log);
        }
    }
}
