namespace System.Diagnostics.Contracts
{
    using System;

    /// <summary>
    /// Attribute that stipulates that the attributed method is used to assist in validating
    /// arguments.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    [Conditional("CONTRACTS_FULL")]
    internal sealed class ContractArgumentValidatorAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the ContractArgumentValidatorAttribute class.
        /// </summary>
        public ContractArgumentValidatorAttribute()
        {
        }
    }

    /// <summary>
    /// Attribute that provides an abbreviated way of declaring a set of custom contracts on a Type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    [Conditional("CONTRACTS_FULL")]
    internal sealed class ContractAbbreviatorAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the ContractAbbreviatorAttribute class.
        /// </summary>
        public ContractAbbreviatorAttribute()
        {
        }
    }
}
