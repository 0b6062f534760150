/*
 * Letterboxes or pillarboxes the attached camera once at Awake so its viewport keeps a centered
 * 16:9 shape in normalized screen coordinates.
 */
using UnityEngine;

public class ForceCameraAspectRatio : MonoBehaviour
{
    private void Awake()
    {
        float targetaspect = 16.0f / 9.0f;
        float windowaspect = (float)Screen.width / (float)Screen.height;
        float scaleheight = windowaspect / targetaspect;
        Camera camera = GetComponent<Camera>();
    
        // For a 4:3 window, scaleheight is 0.75, so the rect is full width, 0.75 high and 0.125
        // from the bottom.
        if (scaleheight < 1.0f) {
             Rect rect = camera.rect;
                 
             rect.width = 1.0f;
             rect.height = scaleheight;
             rect.x = 0;
             rect.y = (1.0f - scaleheight) / 2.0f;
                
             camera.rect = rect;
        }
        else // add pillarbox
        {
           float scalewidth = 1.0f / scaleheight;
           
           Rect rect = camera.rect;
           
           rect.width = scalewidth;
           rect.height = 1.0f;
           rect.x = (1.0f - scalewidth) / 2.0f;
           rect.y = 0;
           
           camera.rect = rect;
        }
    }
}
