/*
 * Polls touches every frame to drive the hero tank: a finger inside the background circle becomes
 * the joystick finger and steers movement, while any other new touch aims the tank's tower. When
 * no touch matches the joystick finger, movement stops and the knob recenters.
 */
using UnityEngine;

using UnityEngine.UI;

public class Joystick : MonoBehaviour
{
    public Image bkgJoystick;
    public Image centerJoystick;
    public RectTransform parentCanvas;

    private HeroTank heroTank;
    private Vector2 axisMove = Vector2.zero;
    private int joystickTouchID = -1;
    
    void Start()
    {
        heroTank = FindObjectOfType<HeroTank>();
    }

    void Update()
    {
        bool isJoystikTouch = false;
        foreach (Touch t in Input.touches)
        {
            if (IsJoystikTouch(t.position))
            {
                // Any touch currently inside the circle, not only a new one, takes over the
                // joystick.
                joystickTouchID = t.fingerId;
            }
            if (t.fingerId == joystickTouchID)
            {
                isJoystikTouch = true;
                CalculateAxisMove(t.position);
                heroTank.MoveTo(axisMove);
            }
            else
            {
                if (t.phase == TouchPhase.Began)
                {
                    heroTank.CalculateAngleTower(t.position, true);
                }
            }
        }

        // Reached when the joystick finger lifted or no touch was present this frame.
        if (!isJoystikTouch)
        {
            joystickTouchID = -1;
            axisMove = Vector2.zero;
            if (heroTank)
            {
                heroTank.MoveTo(axisMove);
            }
            centerJoystick.rectTransform.localPosition = Vector2.zero;
        }
    }

    public bool IsJoystikTouch(Vector2 pos)
    {

        // Screen point to viewport (0..1), then scaled by the canvas size, giving canvas units
        // from the lower-left corner; the comparison with anchoredPosition matches only when the
        // background is anchored there.
        pos = Vector2.Scale(Camera.main.ScreenToViewportPoint(pos), parentCanvas.rect.size);
        float distance = Vector2.Distance(pos, bkgJoystick.rectTransform.anchoredPosition);
        if (distance < bkgJoystick.rectTransform.rect.width * 0.5f)
        {
            return true;
        }
        return false;
    }


    void CalculateAxisMove(Vector2 pos)
    {
        pos = Vector2.Scale(Camera.main.ScreenToViewportPoint(pos), parentCanvas.rect.size);


        float distance = Vector2.Distance(pos, bkgJoystick.rectTransform.anchoredPosition);

        Vector2 radiusVect = pos - bkgJoystick.rectTransform.anchoredPosition;
        float radiusAngle = Mathf.Atan2(radiusVect.y, radiusVect.x);
        float maxRadius = bkgJoystick.rectTransform.rect.width * 0.5f;

        distance = Mathf.Min(distance, maxRadius);
        centerJoystick.rectTransform.localPosition = new Vector3(Mathf.Cos(radiusAngle) * distance,
                                                              Mathf.Sin(radiusAngle) * distance, 0);
        // Knob offset divided by the radius: a background width of 200 and a touch 150 to the
        // right give knob (100, 0) and axisMove (1, 0).
        axisMove = centerJoystick.rectTransform.localPosition / maxRadius;

    }
}
