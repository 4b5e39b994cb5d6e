using System;

namespace Sytazo.Diagnostics.Annotations
{
    /// <summary>
    /// Indicates that the value of the marked element could be <code>null</code> sometimes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.Delegate)]
    public sealed class CanBeNullAttribute : Attribute
    { }

    /// <summary>
    /// Indicates that the value of the marked element could never be <code>null</code>
    /// </summary>
    /// <example><code>
    /// [NotNull]
    /// public object Foo() {
    ///     return null; // Warning: Possible 'null' assignment
    /// }
    /// </code></example>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.Delegate)]
    public sealed class NotNullAttribute : Attribute
    { }

    /// <summary>
    /// Indicates that collection or enumerable value does not contain null elements.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Delegate)]
    public sealed class ItemNotNullAttribute : Attribute
    { }

    /// <summary>
    /// Indicates that collection or enumerable value can contain null elements.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Delegate)]
    public sealed class ItemCanBeNullAttribute : Attribute
    { }

    /// <summary>
    /// Indicates that the marked method builds string by format pattern and (optional) arguments.
    /// Parameter, which contains format string, should be given in constructor. The format string
    /// should be in <see cref="string.Format(IFormatProvider,string,object[])"/>-like form 
    /// </summary>
    /// <example><code>
    /// [StringFormatMethod("message")]
    /// public void ShowError(string message, params object[] args) { /* do something */ } 
    /// public void Foo() { 
    ///     ShowError("Failed: {0}"); // Warning: Non-existing arguments in format string 
    /// }
    /// </code></example>
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Delegate)]
    public sealed class StringFormatMethodAttribute : Attribute
    {
        /// <summary>
        /// Indicates that the marked method builds string by format pattern and (optional) arguments.
        /// Parameter, which contains format string, should be given in constructor. The format string
        /// should be in <see cref="string.Format(IFormatProvider,string,object[])"/>-like form 
        /// </summary>
        /// <param name="formatParameterName">Specifies which parameter of an annotated method should be treated as format-string</param>
        public StringFormatMethodAttribute(string formatParameterName)
        {
            // The value is the name of a parameter of the annotated member and is stored as given.
            FormatParameterName = formatParameterName;
        }

        public string FormatParameterName { get; private set; }
    }

    /// <summary>
    /// Indicates that the marked parameter or field is a subject
    /// to the external source of data and should have defined finite set of values 
    /// specified by related provider.
    /// </summary>
    /// <example>
    /// Use this attribute to point to some input parameters 
    /// (i.e. <c>public void Foo([ValueProvider("FOO_PROVIDER")] string parameter)</c>)
    /// and some fields (i.e. <c>[ValueProvider("BAR_PROVIDER")] public string fieldName</c>)
    /// which are sources of correct values defined by named providers.
    /// </example>
    /// <remarks>
    /// Imagine that method Process uses values provider "CORE_PROVIDER_TYPE". In this, case if you
    /// specify the attribute like this - [ValueProvider("CORE_PROVIDER_TYPE")]
    /// then all calls of this method with argument not taken from the values supplier
    /// will be warned by IDE
    /// </remarks>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
    public sealed class ValueProviderAttribute : Attribute
    {
        /// <summary>
        /// The name identifies the provider of allowed values and is stored without checks.
        /// </summary>
        public ValueProviderAttribute(string name)
        {
            Name = name;
        }

        /// <summary>
        /// This NotNull is a marker only. Nothing in this class enforces it.
        /// </summary>
        [NotNull]
        public string Name { get; private set; }
    }

    /// <summary>
    /// Indicates that the marked parameter is a name of a parameter of the invoking method.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class InvokerParameterNameAttribute : Attribute
    {
    }

    /// <summary>
    /// Indicates that the method is contained in a type that implements
    /// <see cref="System.ComponentModel.INotifyPropertyChanged"/> interface
    /// and this method is used to notify that some property value changed
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
    {
        /// <summary>
        /// With no parameter name, ParameterName stays null.
        /// </summary>
        public NotifyPropertyChangedInvocatorAttribute()
        {
        }

        /// <summary>
        /// Indicates that the method is contained in a type that implements
        /// <see cref="System.ComponentModel.INotifyPropertyChanged"/> interface
        /// and this method is used to notify that some property value changed
        /// </summary>
        /// <param name="parameterName">
        /// The optional parameter indicates the dependence of
        /// property raising <see cref="System.ComponentModel.INotifyPropertyChanged.PropertyChanged"/>
        /// upon specific method parameters.
        /// </param>
        public NotifyPropertyChangedInvocatorAttribute(string parameterName)
        {
            // The name of the method parameter that the raised PropertyChanged notification
            // depends on.
            ParameterName = parameterName;
        }

        public string ParameterName { get; private set; }
    }
    /// <summary>
    /// Indicates that the method does not make any observable state changes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class PureAttribute : Attribute
    { }

    /// <summary>
    /// Indicates that the marked symbol is used implicitly (e.g. via reflection), so it shall not
    /// be marked as unused.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class UsedImplicitlyAttribute : Attribute
    { }

    /// <summary>
    /// Indicates that the marked symbol is a part of the public API and is not used inside.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, Inherited = false)]
    public sealed class PublicAPIAttribute : Attribute
    { }

    /// <summary>
    /// Describes the dependency between the method's input and output, e.g. "element:null => false".
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContractAnnotationAttribute : Attribute
    {
        public ContractAnnotationAttribute([NotNull] string contract)
        {
            Contract = contract;
        }

        [NotNull]
        public string Contract { get; private set; }
    }
}
