/*
 * Extends the repeating sky section upward as thrusts climb. When a thrust comes within
 * generateStartOffset of the latest section's first child, that section is cloned one step higher
 * under the same parent and becomes the new latest, and its children are randomly mirrored on X.
 */
using UnityEngine;

public class TreesSkyPartGenerator : MonoBehaviour
{
    [SerializeField]
    private Transform generatePart;
    [SerializeField]
    private float generateStartOffset;
    [SerializeField]
    private float generateStepOffset;

    private float realPosOffsetY;

    private void OnEnable()
    {
        EventManager.onKnifeThrusted += CheckPart;
        realPosOffsetY = generatePart.GetChild(0).position.y;
    }

    private void OnDisable()
    {
        EventManager.onKnifeThrusted -= CheckPart;
    }

    private void CheckPart(Vector3 pos, bool newThrust)
    {
        if (pos.y + generateStartOffset > realPosOffsetY)
        {
            // Each event adds at most one clone; for example, with the first child at 50 and an
            // offset of 5, a thrust at 46 triggers because 51 > 50.
            generatePart = Instantiate(generatePart, new Vector3(generatePart.position.x, generatePart.position.y + generateStepOffset, generatePart.position.z), Quaternion.identity, generatePart.parent);
            realPosOffsetY = generatePart.GetChild(0).position.y;

            foreach (Transform child in generatePart)
            {
                int randomSideX = Random.Range(0, 2) != 0 ? -1 : 1;

                child.localScale = new Vector3(child.localScale.x * randomSideX, child.localScale.y, child.localScale.z);
            }
        }
    }
}
