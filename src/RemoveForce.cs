public enum RemoveForce
{
    normal,
    nearby,
    sunglasses,
    windglasses,
    laser,
    move,
    ghost,
    destroy,
    penguin,
}
