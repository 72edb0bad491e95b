/// <summary>
/// Eight directions clockwise from up at 0 to up_left at 7, then center at 8.
/// </summary>
public enum GridDir
{
    up = 0,
    up_right = 1,
    right = 2,
    down_right = 3,
    down = 4,
    down_left = 5,
    left = 6,
    up_left = 7,
    center = 8,
}
