/*
 * Splits every transform under this object into a quadSize by quadSize grid of empty parents by
 * X/Z position, then gives each cell a tagged anchor at the average position of its contents,
 * which CityQuad measures distance to. BreakToQuads must run before MakeQuadsAnchors, which reads
 * the quads array it fills.
 */
using UnityEngine;

public class CityQuadsBreaker : MonoBehaviour
{
    public int quadSize = 4;//в ширину и высоту

    private float minX;
    private float maxX;
    private float minZ;
    private float maxZ;
    private float xLength;
    private float zLength;
    private GameObject[] quads;

    public void BreakToQuads()
    {
        Transform[] ts = GetComponentsInChildren<Transform>();
        foreach (Transform t in ts)
        {
            if (t.position.x < minX)
                minX = t.position.x;
            else if (t.position.x > maxX)
                maxX = t.position.x;
            if (t.position.z < minZ)
                minZ = t.position.z;
            else if (t.position.z > maxZ)
                maxZ = t.position.z;
        }
        // The extra unit keeps the far edge inside the grid: minX -10 and maxX 30 give xLength 41,
        // and x = 30 maps to floor(40/41*4) = 3, the last column.
        xLength = Mathf.Abs(minX) + maxX + 1;
        zLength = Mathf.Abs(minZ) + maxZ + 1;
        Debug.Log(string.Format("min x={0}, max x={1})", minX, maxX));
        Debug.Log(string.Format("min y={0}, max y={1})", minZ, maxZ));
        Debug.Log(string.Format("xLength={0}, yLength={1})", xLength, zLength));


        quads = new GameObject[quadSize * quadSize];
        for (int x = 0; x < quadSize; x++)
        {
            for (int y = 0; y < quadSize; y++)
            {
                // Cell (x, y) is stored at x + y*quadSize. Cells are created at the origin, so
                // their children's local positions equal world positions.
                quads[x + y * quadSize] = new GameObject(string.Format("Quad{0}-{1}",x, y));
                quads[x + y * quadSize].transform.position = Vector3.zero;
                quads[x + y * quadSize].transform.parent = transform;
            }
        }

        foreach (Transform t in ts)
        {
            var nx = (int)Mathf.Floor((t.position.x + Mathf.Abs(minX)) / xLength * quadSize);
            var ny = (int) Mathf.Floor((t.position.z + Mathf.Abs(minZ))/ zLength * quadSize);

            try
            {
                t.parent = quads[nx+ny*quadSize].transform;
            }
            catch
            {
                Debug.Log(string.Format("x={0}, y={1}", nx, ny));
                Debug.Log("pos+offset" + (t.position.z + minZ));
                break;
            }
        }
    }

    public void MakeQuadsAnchors()
    {
        foreach (var quad in quads)
        {
            var sumPos = new Vector3();
            var countTs = 0;
            var ts = quad.GetComponentsInChildren<Transform>();
            foreach (var t in ts)
            {
                if (t == quad.transform) continue;
                countTs++;
                sumPos += t.localPosition;
            }

            // The quad's own transform is left out; a quad with no blocks keeps its anchor at the quad.
            var centerPos = sumPos / Mathf.Max(countTs, 1);

            var anchor = new GameObject(quad.gameObject.name + "-Anchor");
            // CityQuad searches for this tag.
            anchor.tag = "CityQuad";
            anchor.transform.parent = quad.transform;
            anchor.transform.position = centerPos;
        }
    }
}
