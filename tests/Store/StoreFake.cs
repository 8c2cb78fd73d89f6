/*
 * Builds DispatchProxy objects that implement any interface and send every call to Invoke, which
 * logs the call and then answers it. Tests set answers by member name in Of's setup action and
 * pass the object to the code under test. Afterwards they read back what was called through Behind
 * and CallsOf.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Lorvino.Desktop.Tests.Store
{
    /// <summary>
    /// A stand-in for any interface: it records the calls, answers those it was told to, and gives
    /// default values for the rest (a completed task, a stand-in for an interface, a default value).
    /// </summary>
    public class StoreFake : DispatchProxy
    {
        /// <summary>
        /// Answers are keyed by name only, so all overloads of one method share an answer.
        /// </summary>
        private readonly Dictionary<string, Func<object[], object>> answers = new Dictionary<string, Func<object[], object>>();
        /// <summary>
        /// Holds the nested object made for each interface return type, so repeated calls return
        /// the same instance and its calls can be inspected later.
        /// </summary>
        private readonly Dictionary<Type, object> innerFakes = new Dictionary<Type, object>();

        public List<KeyValuePair<string, object[]>> Calls { get; } = new List<KeyValuePair<string, object[]>>();

        public static T Of<T>(Action<StoreFake> setup = null) where T : class
        {
            // Create returns a generated class derived from StoreFake, which is why the cast
            // through object to StoreFake succeeds.
            T instance = Create<T, StoreFake>();
            setup?.Invoke((StoreFake)(object)instance);
            return instance;
        }

        public static StoreFake Behind(object instance)
        {
            return (StoreFake)instance;
        }

        /// <summary>
        /// Answers the member (a method name, or get_Name for a property) with the function of its arguments.
        /// </summary>
        public StoreFake Answer(string memberName, Func<object[], object> answer)
        {
            this.answers[memberName] = answer;
            return this;
        }

        public StoreFake Returns(string memberName, object value)
        {
            return Answer(memberName, arguments => value);
        }

        public IEnumerable<object[]> CallsOf(string memberName)
        {
            return Calls.Where(call => call.Key == memberName).Select(call => call.Value);
        }

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            // The call is logged before any answer runs, with null arguments stored as an empty
            // array, so a call whose answer throws is still logged.
            this.Calls.Add(new KeyValuePair<string, object[]>(targetMethod.Name, args ?? new object[0]));

            Func<object[], object> answer;
            if (this.answers.TryGetValue(targetMethod.Name, out answer))
            {
                return answer(args);
            }

            var returnType = targetMethod.ReturnType;
            if (returnType == typeof(void))
            {
                return null;
            }

            if (returnType == typeof(Task))
            {
                return Task.CompletedTask;
            }

            if (returnType.IsGenericType && returnType.GetGenericTypeDefinition() == typeof(Task<>))
            {
                var resultType = returnType.GetGenericArguments()[0];
                // Task<T> is built through reflection because T is known only at run time. Its
                // result is T's default value, which is null for reference types.
                var fromResult = typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(resultType);
                return fromResult.Invoke(null, new[] { DefaultOf(resultType) });
            }

            if (returnType.IsInterface)
            {
                object innerFake;
                if (!this.innerFakes.TryGetValue(returnType, out innerFake))
                {
                    innerFake = Create(returnType, typeof(StoreFake));
                    this.innerFakes[returnType] = innerFake;
                }

                return innerFake;
            }

            return DefaultOf(returnType);
        }

        private static object DefaultOf(Type type)
        {
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }
    }
}
