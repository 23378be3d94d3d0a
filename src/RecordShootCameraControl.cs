/*
 * Places and sizes an orthographic camera for the current game mode, using per-mode position,
 * rotation and size values set in the Inspector. Awake caches the Camera, transform and
 * GameManager, so PrepareCamera must run after Awake; it reads the mode and knife position from
 * GameManager, then writes the camera's transform and orthographicSize.
 */
using UnityEngine;

public class RecordShootCameraControl : MonoBehaviour
{
    [Header("Meditation settings")]
    [SerializeField]
    [Space(10.0f)]
    private Vector3 meditationPos;
    [SerializeField]
    private Vector3 meditationRot;
    [SerializeField]
    private float mediationSize;

    [Header("Endless settings")]
    [SerializeField]
    [Space(10.0f)]
    private Vector3 endlessPos;
    [SerializeField]
    private Vector3 endlessRot;
    [SerializeField]
    private float endlessSize;

    [Header("Trees settings")]
    [SerializeField]
    [Space(10.0f)]
    private Vector3 treesPos;
    [SerializeField]
    private Vector3 treesRot;
    [SerializeField]
    private float treesSize;

    [Header("Target settings")]
    [SerializeField]
    [Space(10.0f)]
    private Vector3 targetPos;
    [SerializeField]
    private Vector3 targetRot;
    [SerializeField]
    private float targetSize;

    [Header("Boom settings")]
    [SerializeField]
    [Space(10.0f)]
    private Vector3 boomPos;
    [SerializeField]
    private Vector3 boomRot;
    [SerializeField]
    private float boomSize;

    private Camera cam;
    private Transform thisTransform;

    private GameManager gameManager;

    private void Awake()
    {
        cam = GetComponent<Camera>();
        thisTransform = transform;

        gameManager = ServiceProvider.GameManager;
    }

    public void PrepareCamera()
    {
        GameMode generatorMode = gameManager.GetGeneratorMode();
        float knifeX = gameManager.GetKnifePositionX();
        float knifeY = gameManager.GetKnifePositionY();

        // Endless, Race and Fight fall through to one shared block, so all three use the endless
        // settings.
        switch (generatorMode)
        {
            case GameMode.Endless:
                
            case GameMode.Race:

            case GameMode.Fight:

                // Here endlessPos.x and endlessPos.y are the lower and upper bounds for the camera
                // height, and only endlessPos.z is a coordinate. With bounds 10 and 50, a knife at
                // y = 60 puts the camera at y = 50, while x follows the knife unclamped.
                knifeY = Mathf.Clamp(knifeY, endlessPos.x, endlessPos.y);
                thisTransform.position = new Vector3(knifeX, knifeY, endlessPos.z);
                thisTransform.eulerAngles = endlessRot;
                cam.orthographicSize = endlessSize;
                break;

            // Meditation and Boom ignore the knife and use fixed positions.
            case GameMode.Meditation:
                thisTransform.position = meditationPos;
                thisTransform.eulerAngles = meditationRot;
                cam.orthographicSize = mediationSize;
                break;

            case GameMode.Trees:
                knifeX = Mathf.Clamp(knifeX, treesPos.x, treesPos.y);

                // The camera takes its x from treesPos.x and its height from the knife's y,
                // unclamped.
                thisTransform.position = new Vector3(treesPos.x, knifeY, treesPos.z);
                thisTransform.eulerAngles = treesRot;
                cam.orthographicSize = treesSize;
                break;

            case GameMode.Target:
                // The knife's x is clamped between targetPos.x and targetPos.y and its y between
                // the fixed bounds 29 and 75 before the camera moves there.
                knifeX = Mathf.Clamp(knifeX, targetPos.x, targetPos.y);
                knifeY = Mathf.Clamp(knifeY, 29f, 75f);

                thisTransform.position = new Vector3(knifeX, knifeY, targetPos.z);
                thisTransform.eulerAngles = targetRot;
                cam.orthographicSize = targetSize;
                break;

            case GameMode.Boom:
                thisTransform.position = boomPos;
                thisTransform.eulerAngles = boomRot;
                cam.orthographicSize = boomSize;
                break;

            // Any other mode leaves the camera unchanged.
            default:
                break;
        }

    }
}
