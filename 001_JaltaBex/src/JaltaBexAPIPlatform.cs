/*
 * Graphics API backends: DirectX, OpenGL and ANDROID, numbered 0 to 2.
 */
namespace JaltaBex
{
    public enum JaltaBexAPIPlatform {
        DirectX,
        OpenGL,
        ANDROID
    }
}
