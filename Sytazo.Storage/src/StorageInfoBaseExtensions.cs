using System.Linq;
using System.Reflection;

namespace Sytazo.Storage
{
    public static class StorageInfoBaseExtensions
    {
        internal const string StorageInfoExtName = "StorageInfo";

        /// <summary>
        /// 获取StorageModel的存根名
        /// </summary>
        /// <param name="storageModel">StorageModel</param>
        /// <returns>StorageName.无属性时反射的格式为(如果是AudioStorageInfo)Audio</returns>
        public static string GetStorageInfoMemberName(this StorageModel storageModel)
        {
            // Only the class's own attribute is read, not an inherited one. With no attribute, or
            // one with no Name, the "StorageInfo" text is stripped from the type name, so
            // AudioStorageInfo gives Audio.
            var type = storageModel.GetType();
            var attribute = type.GetCustomAttribute<StorageInfoMemberAttribute>(false);
            if (attribute != null)
                return attribute.Name ?? type.Name.Replace(StorageInfoExtName, string.Empty);
            return type.Name.Replace(StorageInfoExtName, string.Empty);
        }

        /// <summary>
        /// 获取Content属性的属性列表
        /// </summary>
        /// <param name="storageModel">StorageModel</param>
        /// <returns>Content属性的属性列表</returns>
        public static PropertyInfo[] GetContentMembers(this StorageModel storageModel)
        {
            return storageModel.GetType()
                .GetProperties().Where(p => p.GetCustomAttribute<StorageInfoMemberAttribute>()?.Type == StorageFileType.Content).ToArray();
        }

        /// <summary>
        /// 获取Thumbnail的属性名
        /// </summary>
        /// <param name="storageModel">StorageModel</param>
        /// <returns>存储名称</returns>
        public static string GetThumbnailName(this StorageModel storageModel)
        {
            // The first Thumbnail member in reflection order is used; its Name may be null.
            var attribute = storageModel.GetType().GetProperties().Select(property => property.GetCustomAttribute<StorageInfoMemberAttribute>())
                .Where(attr => attr != null && attr.Type == StorageFileType.Thumbnail).FirstOrDefault();
            return attribute == null ? string.Empty : attribute.Name;
        }
    }
}
