public static class Util
{
    public static float lerp(float a, float b, float t)
    {
        return a + (b - a) * t;
    }
}
