/*
 * Serializable pair of ints, largFace and smallFace; Mini_RootData holds one as vi.
 */
using System;

[Serializable]
public class Mini_Vi
{
    public int largFace;
    public int smallFace;
}
