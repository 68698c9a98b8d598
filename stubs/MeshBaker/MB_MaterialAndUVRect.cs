// Stand-in for Mesh Baker's MB_MaterialAndUVRect: only named as the element type of
// MB_AtlasesAndRects.mat2rect_map, whose entries the scripts never read or write.
using System;

[Serializable]
public class MB_MaterialAndUVRect
{
}
