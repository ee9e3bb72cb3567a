using System;
using System.Dynamic;
using System.Linq;
using System.Reflection;

namespace Xt
{
    /// <summary>
    /// Provides access to static members through the dynamic language runtime.
    /// </summary>
    public class StaticDynamicWrapper : DynamicObject
    {
        #region Fields
        /// <summary>
        /// FlattenHierarchy adds public static members inherited from base types. Instance and
        /// non-public members are never reachable.
        /// </summary>
        private const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy;
        private readonly Type type;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="StaticDynamicWrapper"/> class.
        /// </summary>
        /// <param name="type"></param>
        public StaticDynamicWrapper(Type type)
        {
            // type must not be null, because every lookup below dereferences it.
            this.type = type;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Provides the implementation for operations that get member values. Classes derived from the <see cref="DynamicObject"/> class can override this method to specify dynamic behavior for operations such as getting a value for a property.
        /// </summary>
        /// <param name="binder">Provides information about the object that called the dynamic operation. The binder.Name property provides the name of the member on which the dynamic operation is performed.</param>
        /// <param name="result">The result of the get operation.</param>
        /// <returns></returns>
        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            // Find a static property or field and get its value.
            var member = type.GetMember(binder.Name, flags).FirstOrDefault(m => m.MemberType == MemberTypes.Property || m.MemberType == MemberTypes.Field);

            // Returning false lets the runtime binder report the missing member, typically as a
            // RuntimeBinderException.
            if (member == null)
            {
                result = null;
                return false;
            }

            switch (member.MemberType)
            {
                case MemberTypes.Field:
                    // Read with a null target because only static members are matched.
                    result = (member as FieldInfo).GetValue(null);
                    break;
                case MemberTypes.Property:
                    result = (member as PropertyInfo).GetValue(null, null);
                    break;
                default:
                    result = null;
                    break;
            }

            return true;
        }

        /// <summary>
        /// Provides the implementation for operations that invoke a member. Classes derived from the <see cref="DynamicObject"/> class can override this method to specify dynamic behavior for operations such as calling a method.
        /// </summary>
        /// <param name="binder">Provides information about the dynamic operation. The binder.Name property provides the name of the member on which the dynamic operation is performed.</param>
        /// <param name="args">The arguments that are passed to the object member during the invoke operation.</param>
        /// <param name="result">The result of the member invocation.</param>
        /// <returns></returns>
        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            // Find the static method, among overloads the one that takes the arguments, and get its value.
            var methods = type.GetMethods(flags).Where(m => m.Name == binder.Name).ToArray();
            // The binder picks the overload that best fits the runtime argument types, e.g. Max(1,
            // 2) on Math binds to the int overload. It may coerce entries of args in place. An
            // empty candidate list is never handed to it.
            var method = methods.Length == 0 ? null : Type.DefaultBinder.BindToMethod(flags, methods, ref args, null, null, null, out _);

            if (method == null)
            {
                result = null;
                return false;
            }

            // Exceptions thrown by the invoked method arrive wrapped in TargetInvocationException.
            result = method.Invoke(null, args);
            return true;
        }
        #endregion
    }
}
