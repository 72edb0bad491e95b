public enum RemoveForce
{
    normal,
    nearby,
    sunglasses,
    windglasses,
    laser,
    move,
    ghost,
    penguin,
    // Removes whatever it reaches, as normal does: Soccer.cs:25, GridMap.cs:2550,2570 and ItemPanel.cs:293 destroy
    // stuff whose CanRemove refuses every force, which only the normal checks (GridData.cs:373,442,447) let through.
    destroy = normal,
}
