/*
 * Shows how far a part may turn about one axis. It places two tinted copies of the part at the
 * minimum and maximum angles and draws an arc between them with a line renderer. VisualiseLimits
 * clears the last display, picks the axis's materials and limits, makes or reuses the copies,
 * draws the arc and starts a two-second fade that ends by clearing again. ClearVisuals hides the
 * copies and destroys the material copies, but keeps the duplicated objects for reuse with the
 * same target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using XR.General;

public class RotationalLimitVisualiser : MonoBehaviour
{
    [SerializeField] private LineRenderer _lineRenderer;
    
    [SerializeField] private Material _visualiserXMaterial;
    [SerializeField] private Material _lineRendererXMaterial;
    [SerializeField] private Material _visualiserYMaterial;
    [SerializeField] private Material _lineRendererYMaterial;
    [SerializeField] private Material _visualiserZMaterial;
    [SerializeField] private Material _lineRendererZMaterial;
    private GameObject _minLimitObj;
    private GameObject _maxLimitObj;
    /// <summary>
    /// This is the target the two copies were made from; a later call with the same target
    /// recolours the existing copies instead of duplicating again.
    /// </summary>
    private GameObject _duplicatedObject;
    /// <summary>
    /// These are the material copies in use, kept so that ClearVisuals can destroy them.
    /// </summary>
    private Material _visualiserMaterial, _lineMaterial;

    private const float VISUALS_TIME = 2f;
    
    #region Methods

    private Coroutine _dimmingRoutine;
    
    public void VisualiseLimits(GameObject target, TransformConstraints constraints, TransformConstraintHandler.Axis axis)
    {
        // Coroutines cannot start on an inactive object, so nothing is shown while this object is
        // inactive.
        if(!gameObject.activeInHierarchy)
        {
            return;
        }
        ClearVisuals();
        Quaternion originalRot;
        Material visualiserPrefabMaterial, lineRendererMaterial;
        Vector3 rotationVector;
        int originalAngle;
        int minLimit;
        int maxLimit;

        originalRot = constraints.OriginalRotation;

        switch (axis)
        {
            case TransformConstraintHandler.Axis.Y:
                // Each call copies the serialized materials, so fading the alpha never changes the
                // shared assets.
                visualiserPrefabMaterial = new Material(_visualiserYMaterial);
                lineRendererMaterial = new Material(_lineRendererYMaterial);
                rotationVector = Vector3.up;
                // Euler angles and limits are cut to whole degrees, so 89.7 becomes 89, which lets
                // them index the one-degree points of the arc.
                originalAngle = (int)constraints.OriginalRotationEuler.y;
                minLimit = (int)constraints.LocalMinYRotation;
                maxLimit = (int)constraints.LocalMaxYRotation;
                break;

            case TransformConstraintHandler.Axis.Z:
                visualiserPrefabMaterial = new Material(_visualiserZMaterial);
                lineRendererMaterial = new Material(_lineRendererZMaterial);
                rotationVector = Vector3.forward;
                originalAngle = (int)constraints.OriginalRotationEuler.z;
                minLimit = (int)constraints.LocalMinZRotation;
                maxLimit = (int)constraints.LocalMaxZRotation;
                break;

            case TransformConstraintHandler.Axis.X:
            default:
                visualiserPrefabMaterial = new Material(_visualiserXMaterial);
                lineRendererMaterial = new Material(_lineRendererXMaterial);
                rotationVector = Vector3.right;
                originalAngle = (int)constraints.OriginalRotationEuler.x;
                minLimit = (int)constraints.LocalMinXRotation;
                maxLimit = (int)constraints.LocalMaxXRotation;
                break;
        }
        
        _visualiserMaterial = visualiserPrefabMaterial;
        _lineMaterial = lineRendererMaterial;
        CreateObjects(target, visualiserPrefabMaterial);
        // CreateObjects gave the copies the target's current rotation. They are reset here to the
        // stored original rotation so that the limits are measured from it, and each copy is then
        // turned by its limit about its own local axis.
        _minLimitObj.transform.rotation = originalRot;
        _maxLimitObj.transform.rotation = originalRot;
        _minLimitObj.transform.Rotate(rotationVector, minLimit);
        _maxLimitObj.transform.Rotate(rotationVector, maxLimit);
        _lineRenderer.material = lineRendererMaterial;
        // The arc is centred on the target's position, which both copies share, with a radius of
        // 0.05.
        DrawCircle(axis, _minLimitObj.transform.position, originalAngle, 0.05f, minLimit, maxLimit);

        _dimmingRoutine = StartCoroutine(DimVisualsOverTime(visualiserPrefabMaterial, lineRendererMaterial));
    }

    private IEnumerator DimVisualsOverTime(Material objectMat, Material lineMat)
    {       
        float t = 0;
        float startingObjectAlpha = objectMat.color.a;
        // The line material's colour is read and written through its _Diffusecolor property rather
        // than its main colour.
        float startingLineAlpha = lineMat.GetColor("_Diffusecolor").a;

        do
        {
            t += Time.deltaTime;
            float progress = t / VISUALS_TIME;

            // Alpha falls linearly to zero, so a starting alpha of 0.8 is 0.6 after half a second;
            // Lerp clamps progress at 1 if t overshoots.
            float targetObjectAlpha = Mathf.Lerp(startingObjectAlpha, 0, progress);
            float targetLineAlpha = Mathf.Lerp(startingLineAlpha, 0, progress);

            Color objectColour = objectMat.color;
            objectColour.a = targetObjectAlpha;
            objectMat.color = objectColour;

            Color lineColour = lineMat.GetColor("_Diffusecolor");
            lineColour.a = targetLineAlpha;
            lineMat.SetColor("_Diffusecolor", lineColour);

            yield return null;
        } while (t < VISUALS_TIME);

        ClearVisuals();
    }

    public void ClearVisuals()
    {
        // Stopping the previous fade first keeps it from clearing visuals that a newer call has
        // just shown.
        if(_dimmingRoutine != null)
        {
            StopCoroutine(_dimmingRoutine);
        }


        if (_minLimitObj != null)
        {
            // The copies are only hidden here, so CreateObjects can reuse them for the same
            // target.
            _minLimitObj.SetActive(false);
        }
        if (_maxLimitObj != null)
        {
            _maxLimitObj.SetActive(false);
        }

        _lineRenderer.enabled = false;
        // The material copies of the last call go with the visuals they faded.
        Destroy(_visualiserMaterial);
        Destroy(_lineMaterial);
    }

    private void CreateObjects(GameObject target, Material mat)
    {
        // A new target replaces both copies, while the same target keeps them and only puts the
        // new material on every child renderer.
        if (_duplicatedObject != target)
        {
            if (_minLimitObj != null)
                Destroy(_minLimitObj);
            if (_maxLimitObj != null)
                Destroy(_maxLimitObj);

            _minLimitObj = ObjectDuplicator.DuplicateObject(target, mat);
            _maxLimitObj = ObjectDuplicator.DuplicateObject(target, mat);

            _duplicatedObject = target;
        }
        else
        {
            Renderer[] minLimitRenderers = _minLimitObj.GetComponentsInChildren<Renderer>();
            Renderer[] maxLimitRenderers = _maxLimitObj.GetComponentsInChildren<Renderer>();

            foreach (Renderer renderer in minLimitRenderers)
            {
                renderer.material = mat;
            }
            foreach (Renderer renderer in maxLimitRenderers)
            {
                renderer.material = mat;
            }
        }

        // Position the rotational limit objects
        _minLimitObj.transform.position = target.transform.position;
        _maxLimitObj.transform.position = target.transform.position;

        // Position and rotation are reset to the target's current values on every call, since the
        // target may have moved since the copies were made.
        _minLimitObj.transform.rotation = target.transform.rotation;
        _maxLimitObj.transform.rotation = target.transform.rotation;
        
        _minLimitObj.SetActive(true);
        _maxLimitObj.SetActive(true);
    }

    private void Start()
    {
        // The line stays hidden until DrawCircle has filled in its positions.
        _lineRenderer.startWidth = 0.01f;
        _lineRenderer.endWidth = 0.01f;
        _lineRenderer.enabled = false;
    }

    private void DrawCircle(TransformConstraintHandler.Axis axis, Vector3 centre, int originalAngle, float radius, int minValue, int maxValue)
    {
        // Limits above 360 come down by one turn only; for example, 370 becomes 10.
        if(minValue > 360)
        {
            minValue -= 360;
        }
        if(maxValue > 360)
        {
            maxValue -= 360;
        }

        float numSteps = 360f;
        float currentAngle = 0f;
        Vector3[] allPoints;

        // Draw full circle first 
        allPoints = new Vector3[360];


        // The table holds one point per degree in a world-axis plane, with x from the sine; for
        // the Y axis, angle 0 lies at +Z and angle 90 at +X.
        for(int i = 0; i < 360; i++)
        {
            float x = Mathf.Sin(Mathf.Deg2Rad * currentAngle) * radius;
            float y = Mathf.Cos(Mathf.Deg2Rad * currentAngle) * radius;

            Vector3 thisPoint;

            switch (axis)
            {
                case TransformConstraintHandler.Axis.Y:
                    thisPoint = centre + new Vector3(x, 0, y);
                    break;
                
                case TransformConstraintHandler.Axis.Z:
                    thisPoint = centre + new Vector3(x, y, 0);
                    break;

                case TransformConstraintHandler.Axis.X:
                default:
                    thisPoint = centre + new Vector3(0, x, y);
                    break;
            }

            allPoints[i] = thisPoint;

            currentAngle += (360f / numSteps);
        }

        if(minValue <= maxValue) // Normal case, everything works
        {
            // The arc has one point per degree from min to max; for example, min -30 and max 45
            // give 75 points.
            int size = maxValue - minValue;
            _lineRenderer.positionCount = size;

            // Show from min to max value
            for(int i = 0; i < size; i++)
            {
                // Turns a limit angle into an index in the point table, relative to the original
                // rotation and mirrored so that indices run the other way. For example,
                // originalAngle 90, min 0, i 0 gives 270, which mirrors to 90.
                int point = 360 - originalAngle + minValue + i;

                // Wrapped into 0-359 either way, as a negative limit can take it below zero.
                point = (point % 360 + 360) % 360;

                point = 360 - point;

                // A wrapped value of 0 mirrors to 360, one past the table's end, so it folds back
                // to index 0.
                if (point == 360)
                    point = 0;

                _lineRenderer.SetPosition(i, allPoints[point]);
            }
        }
        else // Reverse case, everything inverted
        {
            // When min is above max, the arc from max up to min is left out and the rest of the
            // circle is drawn; for example, min 300, max 60 and original angle 0 remove indices 61
            // to 300 and keep 120 points.
            int excludedCount = minValue - maxValue;

            // Allocate lists to be used to remove points
            List<int> pointsToRemove = new List<int>();
            
            for(int i = 0; i < excludedCount; i++)
            {
                int point = 360 - originalAngle + maxValue + i;

                // Wrapped into 0-359 either way, as a negative limit can take it below zero.
                point = (point % 360 + 360) % 360;

                point = 360 - point;

                if (point == 360)
                    point = 0;

                pointsToRemove.Add(point);
            }

            _lineRenderer.positionCount = (360 - excludedCount);

            List<int> pointsToUseIndex = new List<int>();
            for(int i = 0; i < 360; i++)
            {
                if(!pointsToRemove.Contains(i))
                {
                    pointsToUseIndex.Add(i);
                }
            }

            // The kept indices are in ascending order, so the first break in their run marks the
            // excluded range, and drawing starts just after it. In the example above, drawing runs
            // from 301 to 359 and then from 0 to 60 as one unbroken line. If there is no break,
            // drawing starts at the first index.
            int rotationOffset = 0;
            for (int i = 0; i < pointsToUseIndex.Count; i++)
            {
                if (i != pointsToUseIndex.Count - 1)
                {
                    if (pointsToUseIndex[i + 1] != pointsToUseIndex[i] + 1)
                    {
                        rotationOffset = i + 1;
                        break;
                    }
                }
            }

            int actualPoint = 0;

            for (int i = rotationOffset; i < pointsToUseIndex.Count; i++)
            {
                _lineRenderer.SetPosition(actualPoint, allPoints[pointsToUseIndex[i]]);

                actualPoint++;
            }

            for (int i = 0; i < rotationOffset; i++)
            {
                _lineRenderer.SetPosition(actualPoint, allPoints[pointsToUseIndex[i]]);

                actualPoint++;
            }

            
        }
        
        // The line is shown only once every position has been set.
        _lineRenderer.enabled = true;
    }
    #endregion
}
