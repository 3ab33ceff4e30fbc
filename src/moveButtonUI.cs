/*
 * A floating minigame button that the player can drag and tap. A tap toggles the mini menu
 * animation, and playGame opens a minigame.
 */
using UnityEngine;

public class moveButtonUI : MonoBehaviour
{
    public int count;
    Vector2 posBefore;
    Vector3 posMouse;
    Animator _ani;
    RectTransform rect;

    // Use this for initialization
    void Start()
    {
        posBefore = transform.position;
        _ani = GetComponent<Animator>();
        rect = gameObject.GetComponent<RectTransform>();
    }

    public void mouseDown()
    {
        posMouse = Camera.main.ScreenToWorldPoint(Input.mousePosition);
    }
    public void drag()
    {
        posMouse = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        transform.position = new Vector3(posMouse.x, posMouse.y, 0);
        // Follows the pointer in world space, then zeroes the local z so the button stays flat on
        // its canvas.
        rect.localPosition = new Vector3(rect.localPosition.x, rect.localPosition.y, 0);
    }

    public void mouseUp()
    {
        float magnitude = Vector2.Distance(posBefore, posMouse);
        // Counts as a tap when the pointer ended within 0.2 units of the start on both axes; for
        // example, 3 units across but 0.1 down is a drag and leaves the menu alone.
        if (Mathf.Abs(posBefore.x - posMouse.x) < 0.2f && Mathf.Abs(posBefore.y - posMouse.y) < 0.2f)
        {
            count++;
            if (count % 2 == 1)
            {
                _ani.Play("miniShow");
            }
            else
            {
                _ani.Play("miniHide");
            }
        }
        posBefore = posMouse;
    }

    public void playGame(int gameType)
    {
        Minigame.Instance.ShowGame(gameType);
        _ani.Play("miniHide");
        // Bumping the counter keeps its parity in step with the menu that was just hidden.
        count++;
    }

}
