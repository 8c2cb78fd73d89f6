using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Lorvino.Desktop.Tests.SignIn
{
    /// <summary>
    /// A stand-in for any interface: it records the calls, answers those it was told to, and gives default values
    /// (a completed task for async members, itself for fluent members) for the rest.
    /// </summary>
    public class Fake : DispatchProxy
    {
        private readonly Dictionary<string, Func<object[], object>> answers = new Dictionary<string, Func<object[], object>>();

        public List<string> Calls { get; } = new List<string>();

        public static T Of<T>(Action<Fake> setup = null) where T : class
        {
            T instance = Create<T, Fake>();
            setup?.Invoke(Behind(instance));
            return instance;
        }

        public static Fake Behind(object instance)
        {
            return (Fake)instance;
        }

        /// <summary>
        /// Answers the member (a method name, or get_Name for a property) with the function of its arguments.
        /// </summary>
        public Fake Answer(string memberName, Func<object[], object> answer)
        {
            this.answers[memberName] = answer;
            return this;
        }

        public Fake Returns(string memberName, object value)
        {
            return Answer(memberName, arguments => value);
        }

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            this.Calls.Add(targetMethod.Name + "(" + string.Join(", ", (args ?? new object[0]).Select(arg => arg == null ? "null" : arg.ToString())) + ")");

            Func<object[], object> answer;
            if (this.answers.TryGetValue(targetMethod.Name, out answer))
            {
                return answer(args);
            }

            // A fluent member that returns its own kind gives the fake itself.
            if (targetMethod.ReturnType != typeof(object) && targetMethod.ReturnType.IsInstanceOfType(this))
            {
                return this;
            }

            return DefaultOf(targetMethod.ReturnType);
        }

        private static object DefaultOf(Type type)
        {
            if (type == typeof(void))
            {
                return null;
            }

            if (type == typeof(Task))
            {
                return Task.CompletedTask;
            }

            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
            {
                Type resultType = type.GetGenericArguments()[0];
                return typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(resultType).Invoke(null, new[] { DefaultOf(resultType) });
            }

            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }
    }
}
