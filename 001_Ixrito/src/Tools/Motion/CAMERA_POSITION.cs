namespace Ixrito.Tools.Motion
{
    /// <summary>
    /// Index of each menu camera spot in the camera Mover's Target list.
    /// </summary>
    public enum CAMERA_POSITION
    {
        HUB_MENU,
        LEVEL,
        PAINT_JOB,
        TRACE,
        CHARACTER,
        CHARACTER_PLANE_002,
        CHARACTER_PLANE_003
    }
}
