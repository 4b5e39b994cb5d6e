/*
 * Storage upload provider ids; UNKNOW is zero, so it is the default value.
 */
namespace Sytazo.Net.WebServices.CStoreUpload;

public enum ServiceProvider
{
    UNKNOW = 0,
    QINIU = 1,
    ALIYUN = 2
}
