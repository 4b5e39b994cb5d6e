using System;

namespace Sytazo.Composition
{
    /// <summary>
    /// 模块注解。
    /// 这是一个简单可用的组件重用方案，你不仅可以通过 <see cref="TypeDetectorModuleExtensions"/> 自动查找所有 MEF 导出成员并组合到主程序中，你还可以把你的代码组织成一个个模块，从而大大增加代码复用的可能性。
    /// 你可以通过 <see cref="DependsOn"/> 属性定义模块依赖，从而使初始化顺序更加正常。
    /// </summary>
    [Obsolete("基础库 Sytazo.Core 不具备实现 MefExportedTypeDetector 的能力，请寻找其他替代方案。")]
    [AttributeUsage(AttributeTargets.Class)]
    public class ModuleAttribute : Attribute
    {
        /// <summary>
        /// Defaults to an empty dependency list, so a module with this attribute and no arguments
        /// starts as soon as it is seen.
        /// </summary>
        public ModuleAttribute() : this(new string[] { })
        {
        }

        public ModuleAttribute(string[] dependesOnModules)
        {
            // Entries are matched against type full names, exactly and case-sensitively, as
            // recorded when modules are initialized.
            DependsOn = dependesOnModules;
        }

        /// <summary>
        /// 通过类型全名定义此模块依赖的其他模块。
        /// 在检视此模块之间，会优先检视依赖的模块。
        /// <example>
        /// 如果你的<code>HelloWorldModule</code>类型的全名是
        /// <code>Sytazo.Modules.HelloWorld.HelloWorldModule</code>，
        /// 而你的<code>UserModule</code>类型的全名是
        /// <code>Sytazo.Modules.Users.UserModule</code>，
        /// 那么你可以通过以下代码指示依赖：
        /// <code>DependsOn = new[] { "Sytazo.Modules.HelloWorld.HelloWorldModule" }</code>
        /// </example>
        /// </summary>
        public string[] DependsOn { get; set; }
    }
}
