/*
 * Declares internal nullable metadata attributes in System.Runtime.CompilerServices, with warning
 * CS0436 suppressed around each so that a same-named imported type raises no type-conflict
 * warning. NullableAttribute keeps an array of flag bytes, and NullableContextAttribute keeps a
 * single flag byte.
 */
#pragma warning disable CS0436 // Type conflicts with imported type
namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Event | AttributeTargets.Field | AttributeTargets.GenericParameter | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.ReturnValue, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableAttribute : Attribute
    {
        public readonly byte[] NullableFlags;

        /// <summary>
        /// The single-flag form wraps the byte in a one-element array, so readers always see
        /// NullableFlags as an array.
        /// </summary>
        public NullableAttribute(byte flag)
        {
            this.NullableFlags = new byte[]
            {
                flag
            };
        }
        public NullableAttribute(byte[] flags)
        {
            // The caller's array reference is stored directly, so later changes to that array show
            // through here.
            this.NullableFlags = flags;
        }
    }
}
#pragma warning restore CS0436 // Type conflicts with imported type

#pragma warning disable CS0436 // Type conflicts with imported type
namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Delegate | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableContextAttribute : Attribute
    {
        public readonly byte Flag;

        public NullableContextAttribute(byte flag)
        {
            this.Flag = flag;
        }
    }
}
#pragma warning restore CS0436 // Type conflicts with imported type
