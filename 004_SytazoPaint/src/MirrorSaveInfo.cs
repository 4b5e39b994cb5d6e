/*
 * Declares a mirror effect save under the "Mirror" contract, adding no members.
 */
using Sytazo.Storage;

namespace Sytazo.Paint
{
    [SaveInfoContract("Mirror", Description = "镜像信息")]
    public class MirrorSaveInfo : EffectSaveInfo
    {
    }
}
