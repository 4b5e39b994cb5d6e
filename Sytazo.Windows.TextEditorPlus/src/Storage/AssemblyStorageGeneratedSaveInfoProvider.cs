/*
 * Registers the text editor's save-info types with a SaveInfoManager from a table written out in
 * code. CollectCompileTimeType pairs each concrete save-info type with its contract attribute and
 * a parameterless factory. LoadTextEditorAssembly turns every tuple into a SaveInfoCreatorInfo,
 * bundles them with this class's assembly in a ManualRegisterAssemblySaveInfoCreatorsInfo, and
 * passes that to RegisterAssemblySaveInfoCreators in one call.
 */
using System;
using System.Linq;
using System.Reflection;
using Sytazo.Storage;
using Sytazo.Storage.SaveInfoManagerInjections;
using Sytazo.Windows.TextEditorPlus.Extensions.SupportedExtChars;

namespace Sytazo.Windows.TextEditorPlus.Storage {
    public static class AssemblyStorageGeneratedSaveInfoProvider {
        /// <summary>
        /// Returns the manager it was given, so this call can be chained with other setup calls.
        /// </summary>
        public static SaveInfoManager LoadTextEditorAssembly(this SaveInfoManager saveInfoManager) {
            // The assembly comes from this class, so every type in the table is registered under
            // the assembly that holds this provider.
            var currentAssembly = typeof(AssemblyStorageGeneratedSaveInfoProvider).Assembly;
            // Select is lazy: the SaveInfoCreatorInfo objects are created only when the
            // registration code enumerates the sequence, and again on each later enumeration,
            // while the array behind it is built once here.
            var saveInfoCreators = CollectCompileTimeType()
                                              .Select(t =>
                                                          new SaveInfoCreatorInfo(t.Type, t.Attribute, t.SaveInfoCreator)
                                                 );
            ManualRegisterAssemblySaveInfoCreatorsInfo injectionInfo =
                new ManualRegisterAssemblySaveInfoCreatorsInfo(currentAssembly, saveInfoCreators);
            saveInfoManager.RegisterAssemblySaveInfoCreators(injectionInfo);
            return saveInfoManager;
        }

        /// <summary>
        /// Each factory makes instances without reflection. For the classes shown, the contract
        /// names and descriptions here repeat the ones in their own [SaveInfoContract] attributes,
        /// for example "AutoNumber" and "LineProperty", so renaming a contract means changing both
        /// places.
        /// </summary>
        private static (Type Type, SaveInfoContractAttribute Attribute, Func<SaveInfo> SaveInfoCreator)[]
            CollectCompileTimeType() {
            // There are thirteen entries. The abstract ExtCharSaveInfo has no entry, because a
            // factory cannot construct it.
            return new (Type Type, SaveInfoContractAttribute Attribute, Func<SaveInfo> SaveInfoCreator)[] {
                (typeof(ImageCharSaveInfo), new SaveInfoContractAttribute("ImageCharSaveInfo") {
                    Description = "图片扩展字符的存储，用于放在文本框里面将图片当成字符"
                },
                    () => new ImageCharSaveInfo()),
                (typeof(AutoNumberSaveInfo), new SaveInfoContractAttribute("AutoNumber") {
                    Description = "自动项目符号"
                },
                    () => new AutoNumberSaveInfo()),
                (typeof(LineSaveInfo), new SaveInfoContractAttribute("LineProperty"),
                    () => new LineSaveInfo()),
                (typeof(MarkerSaveInfo), new SaveInfoContractAttribute("TextMarker") {
                    Description = "文本项目符号"
                },
                    () => new MarkerSaveInfo()),
                (typeof(ParagraphSaveInfo), new SaveInfoContractAttribute("TextLine"),
                    () => new ParagraphSaveInfo()),
                (typeof(RichTextSaveInfo), new SaveInfoContractAttribute("RichText"),
                    () => new RichTextSaveInfo()),
                (typeof(RunSaveInfo), new SaveInfoContractAttribute("TextRun"),
                    () => new RunSaveInfo()),
                (typeof(FillEffectSaveInfo), new SaveInfoContractAttribute("TextFill") {
                    Description = "填充"
                },
                    () => new FillEffectSaveInfo()),
                (typeof(FrameEffectSaveInfo), new SaveInfoContractAttribute("TextFrame") {
                    Description = "边框"
                },
                    () => new FrameEffectSaveInfo()),
                (typeof(HaloEffectSaveInfo), new SaveInfoContractAttribute("TextHalo") {
                    Description = "发光"
                },
                    () => new HaloEffectSaveInfo()),
                (typeof(PerspectiveEffectSaveInfo), new SaveInfoContractAttribute("TextPerspective") {
                    Description = "透视"
                },
                    () => new PerspectiveEffectSaveInfo()),
                (typeof(ReflectionEffectSaveInfo), new SaveInfoContractAttribute("TextReflection") {
                    Description = "映像"
                },
                    () => new ReflectionEffectSaveInfo()),
                (typeof(ShadowEffectSaveInfo), new SaveInfoContractAttribute("TextShadow") {
                    Description = "阴影"
                },
                    () => new ShadowEffectSaveInfo())
            };
        }
    }
}
