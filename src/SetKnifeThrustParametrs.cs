/*
 * Provides editor context-menu tools over the knife controllers that are direct children of this
 * object. One tool moves each lose angle 30 degrees inward from its matching min or max angle.
 * Another copies all eight thrust angles of every child into a nested serializable structure and
 * writes it as JSON into the Resources folder. Two more load an imported JSON resource and require
 * its entries to match the children by count and name. One of them then logs warnings about each
 * controller's current angles; the other copies the four lose angles back into the controllers.
 * Entries are matched to children purely by index.
 */
using UnityEngine;
using Assets.Scripts.Utilities;
using System.IO;

public class SetKnifeThrustParametrs : MonoBehaviour
{
    [ContextMenu("Add30Degrees")]
    public void SetParametrs()
    {
        // Iterates direct children only, and each child is expected to carry a KnifeControl.
        foreach (Transform trans in transform)
        {

            var controller = trans.GetComponent<KnifeControl>();
            foreach (var item in controller.GetThrustParametrs())
            {
                // Example: a min of 40 and a max of 140 give lose angles of 70 and 110, narrowing
                // the span by 30 at each end.
                item.minLoseLeftThrustAngle = item.minLeftThrustAngle + 30;
                item.maxLoseLeftThrustAngle = item.maxLeftThrustAngle - 30;


                item.minLoseRightThrustAngle = item.minRightThrustAngle + 30;
                item.maxLoseRightThrustAngle = item.maxRightThrustAngle - 30;
            }
        }
    }

    [ContextMenu("CreateJsonToResources")]
    public void SaveParametrs()
    {
        var savedThrustParametrs = new SavedThrustParametrs();
        // Allocates one empty ControllerThrustParametrs per child before any are filled; with no
        // children the array is never created.
        for (int i = 0; i < transform.childCount; i++)
        {
            savedThrustParametrs.controllerThrustParametrs = new ControllerThrustParametrs[transform.childCount];
            for (int j = 0; j < savedThrustParametrs.controllerThrustParametrs.Length; j++)
            {
                savedThrustParametrs.controllerThrustParametrs[j] = new ControllerThrustParametrs();
            }
        }

        for (int i = 0; i < transform.childCount; i++)
        {
            var knifeController = transform.GetChild(i).GetComponent<KnifeControl>();

            var thisKnifeParametrs = knifeController.GetThrustParametrs();

            // The inner length follows this controller's own parameter count, so controllers may
            // save different numbers of entries.
            savedThrustParametrs.controllerThrustParametrs[i].thrustParametrs = new ThrustParametrs[thisKnifeParametrs.Length];

            for (int j = 0; j < savedThrustParametrs.controllerThrustParametrs[i].thrustParametrs.Length; j++)
            {
                savedThrustParametrs.controllerThrustParametrs[i].thrustParametrs[j] = new ThrustParametrs();
            }

            // Values are copied field by field into the fresh objects, so the saved structure
            // holds its own instances.
            for (int n = 0; n < thisKnifeParametrs.Length; n++)
            {
                savedThrustParametrs.controllerThrustParametrs[i].thrustParametrs[n].minLeftThrustAngle = thisKnifeParametrs[n].minLeftThrustAngle;
                savedThrustParametrs.controllerThrustParametrs[i].thrustParametrs[n].minLoseLeftThrustAngle = thisKnifeParametrs[n].minLoseLeftThrustAngle;
                savedThrustParametrs.controllerThrustParametrs[i].thrustParametrs[n].maxLeftThrustAngle = thisKnifeParametrs[n].maxLeftThrustAngle;
                savedThrustParametrs.controllerThrustParametrs[i].thrustParametrs[n].maxLoseLeftThrustAngle = thisKnifeParametrs[n].maxLoseLeftThrustAngle;

                savedThrustParametrs.controllerThrustParametrs[i].thrustParametrs[n].minRightThrustAngle = thisKnifeParametrs[n].minRightThrustAngle;
                savedThrustParametrs.controllerThrustParametrs[i].thrustParametrs[n].minLoseRightThrustAngle = thisKnifeParametrs[n].minLoseRightThrustAngle;
                savedThrustParametrs.controllerThrustParametrs[i].thrustParametrs[n].maxRightThrustAngle = thisKnifeParametrs[n].maxRightThrustAngle;
                savedThrustParametrs.controllerThrustParametrs[i].thrustParametrs[n].maxLoseRightThrustAngle = thisKnifeParametrs[n].maxLoseRightThrustAngle;
            }

            // The GameObject name is stored so the loaders can check that entry i still belongs to
            // child i.
            savedThrustParametrs.controllerThrustParametrs[i].name = knifeController.name;
        }

        // In the editor, Application.dataPath is the Assets folder, so the pretty-printed JSON
        // lands in Assets/Resources/KnivesParametrs/ThrustParametrs.txt.
        var json = JsonUtility.ToJson(savedThrustParametrs, true);
        var filePath = string.Format("{0}/{1}.txt", Application.dataPath, "Resources/KnivesParametrs/ThrustParametrs");
        File.WriteAllText(filePath, json);
        print("Save");
    }

    [ContextMenu("TestNewParametrs")]
    public void TestNewParametrs()
    {
        var jsonResourcePath = "KnivesParametrs/ImportedThrustParametrs";

        // Resources.Load returns the text file as a TextAsset, whose ToString gives its contents;
        // a missing resource returns null and this line throws.
        var resourcesParametrs = Resources.Load(jsonResourcePath).ToString();

        var allParams = JsonUtility.FromJson<SavedThrustParametrs>(resourcesParametrs);

        // A count mismatch aborts the whole check before any child is examined.
        if (allParams.controllerThrustParametrs.Length != transform.childCount)
        {
            Debug.LogWarning("allParams.controllerThrustParametrs.Length != transform.childCount");
            return;
        }

        for (int i = 0; i < transform.childCount; i++)
        {
            var knifeController = transform.GetChild(i).GetComponent<KnifeControl>();

            var thisKnifeParametrs = knifeController.GetThrustParametrs();

            ControllerThrustParametrs curParams = allParams.controllerThrustParametrs[i];

            if (curParams.name != knifeController.name)
            {
                Debug.LogWarning("curParams.name != knifeController.name");
                // The first name mismatch ends the method, so children after it are not checked.
                return;
            }

            // The loop bound is the controller's count, and the imported entry is indexed with the
            // same j, so it must hold at least as many items.
            for (int j = 0; j < thisKnifeParametrs.Length; j++)
            {
                var oldPar = curParams.thrustParametrs[j];
                var par = thisKnifeParametrs[j];
                // Any angle of 0 or below, or of 360 or above, logs just the controller name; 0
                // and 360 themselves both trigger it.
                if (par.minLeftThrustAngle <= 0 ||
                   par.minLoseLeftThrustAngle <= 0 ||
                   par.minRightThrustAngle <= 0 ||
                   par.minLoseRightThrustAngle <= 0 ||
                   par.maxLeftThrustAngle <= 0 ||
                   par.maxLoseLeftThrustAngle <= 0 ||
                   par.maxRightThrustAngle <= 0 ||
                   par.maxLoseRightThrustAngle <= 0 ||
                   par.minLeftThrustAngle >= 360 ||
                   par.minLoseLeftThrustAngle >= 360 ||
                   par.minRightThrustAngle >= 360 ||
                   par.minLoseRightThrustAngle >= 360 ||
                   par.maxLeftThrustAngle >= 360 ||
                   par.maxLoseLeftThrustAngle >= 360 ||
                   par.maxRightThrustAngle >= 360 ||
                   par.maxLoseRightThrustAngle >= 360)
                {
                    Debug.Log(knifeController.name);
                }
                // Lose angles are expected inside the min to max span: a min lose angle below its
                // min, or a max lose angle above its max, is warned with the controller name.
                if (par.minLoseLeftThrustAngle < par.minLeftThrustAngle)
                {
                    Debug.LogWarning("oldPar.minLoseLeftThrustAngle < oldPar.minLeftThrustAngle " + knifeController.name);
                }
                if (par.minLoseRightThrustAngle < par.minRightThrustAngle)
                {
                    Debug.LogWarning("oldPar.minLoseRightThrustAngle < oldPar.minRightThrustAngle " + knifeController.name);
                }
                if (par.maxLoseLeftThrustAngle > par.maxLeftThrustAngle)
                {
                    Debug.LogWarning("oldPar.maxLoseLeftThrustAngle > oldPar.maxLeftThrustAngle " + knifeController.name);
                }
                if (par.maxLoseRightThrustAngle > par.maxRightThrustAngle)
                {
                    Debug.LogWarning("oldPar.maxLoseRightThrustAngle > oldPar.maxRightThrustAngle " + knifeController.name);
                }
            }
        }

        print("Tested");
    }

    [ContextMenu("SetNewLoseParametrs")]
    public void SetNewLoseParametrs()
    {
        var jsonResourcePath = "KnivesParametrs/ImportedThrustParametrs";

        var resourcesParametrs = Resources.Load(jsonResourcePath).ToString();

        var allParams = JsonUtility.FromJson<SavedThrustParametrs>(resourcesParametrs);

        if (allParams.controllerThrustParametrs.Length != transform.childCount)
        {
            Debug.LogWarning("allParams.controllerThrustParametrs.Length != transform.childCount");
            return;
        }

        for (int i = 0; i < transform.childCount; i++)
        {
            var knifeController = transform.GetChild(i).GetComponent<KnifeControl>();

            var thisKnifeParametrs = knifeController.GetThrustParametrs();

            ControllerThrustParametrs curParams = allParams.controllerThrustParametrs[i];
            // These five names are skipped before the name check, so their entries are neither
            // compared nor applied and their lose angles stay as they are.
            if (knifeController.name == "Pizza" || knifeController.name == "FireAxe" || knifeController.name == "Ax" || knifeController.name == "Tomahawk" || knifeController.name == "Guitar")
            {
                Debug.LogWarning("continue " + knifeController.name);
                continue;
            }
            if (curParams.name != knifeController.name)
            {
                Debug.LogWarning("curParams.name != knifeController.name");
                // A mismatch returns at once; children already processed keep their new values and
                // later ones are untouched.
                return;
            }
            for (int j = 0; j < thisKnifeParametrs.Length; j++)
            {
                // Only the four lose angles are copied; the min and max angles keep the
                // controller's current values.
                thisKnifeParametrs[j].minLoseLeftThrustAngle = curParams.thrustParametrs[j].minLoseLeftThrustAngle;
                thisKnifeParametrs[j].minLoseRightThrustAngle = curParams.thrustParametrs[j].minLoseRightThrustAngle;
                thisKnifeParametrs[j].maxLoseLeftThrustAngle = curParams.thrustParametrs[j].maxLoseLeftThrustAngle;
                thisKnifeParametrs[j].maxLoseRightThrustAngle = curParams.thrustParametrs[j].maxLoseRightThrustAngle;
            }
            // The edited array is handed back through SetThrustParametrs so the controller gets
            // the changes.
            knifeController.SetThrustParametrs(thisKnifeParametrs);
        }

        print("Setted");
    }

}

/// <summary>
/// Root object of the JSON file, holding one entry per child controller in child order.
/// </summary>
[System.Serializable]
class SavedThrustParametrs
{
    public ControllerThrustParametrs[] controllerThrustParametrs;
}

/// <summary>
/// One entry per controller, pairing its GameObject name with its list of thrust angle sets.
/// </summary>
[System.Serializable]
class ControllerThrustParametrs
{
    public ThrustParametrs[] thrustParametrs;
    public string name;
}
