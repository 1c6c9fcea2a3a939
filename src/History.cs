/*
 * The pool is an ordered list with a cursor, count. Undo moves the cursor back, Redo moves it
 * forward, and AddToPool cuts the list at the cursor before it appends. After each change, the
 * Undo and Redo buttons are found by name and enabled only when a step lies behind or ahead of the
 * cursor.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The undo and redo pool of one character's drawing. Undo hides a stroke or stamp, or gives the
/// background the fill before; redo brings the step back. A new step drops the steps undone.
/// </summary>
public class History : MonoBehaviour
{
    public class Element
    {
        public enum EType
        {
            Object,
            BgColor
        }

        public EType type;
        public Transform transform;
        public int sortingOrder;
        public Color color;
    }

    private List<Element> pool = new List<Element>();
    // The steps in effect; those from here on are undone and wait for a redo.
    private int count;

    public void AddToPool(Element element)
    {
        // Undone strokes and stamps are destroyed before they are dropped, because nothing can
        // redo them any more; fills hold only a colour, so they just leave the list.
        for (int i = count; i < pool.Count; i++)
        {
            if (pool[i].type == Element.EType.Object)
                Destroy(pool[i].transform.gameObject);
        }
        pool.RemoveRange(count, pool.Count - count);
        pool.Add(element);
        count = pool.Count;
        CheckUnDoRedoButtonsStatus();
    }

    public void RemoveLastElement()
    {
        // On an empty pool this throws, since the index is -1; the cursor then moves to the new
        // end.
        pool.RemoveAt(pool.Count - 1);
        count = pool.Count;
        CheckUnDoRedoButtonsStatus();
    }

    public void CleanPool()
    {
        pool.Clear();
        count = 0;
        CheckUnDoRedoButtonsStatus();
    }

    public void UnDo()
    {
        if (count == 0)
            return;

        count--;
        Element element = pool[count];
        if (element.type == Element.EType.Object)
        {
            element.transform.gameObject.SetActive(false);
        }
        else
        {
            // The background goes back to the latest fill before this one, e.g. for the pool [fill
            // red, stroke, fill blue] with count 2 after the decrement, red is restored; with no
            // earlier fill it goes back to white at order -3.
            Element previousFill = pool.GetRange(0, count).FindLast(e => e.type == Element.EType.BgColor);
            if (previousFill != null)
                SetBgColor(previousFill.color, previousFill.sortingOrder);
            else
                SetBgColor(Color.white, -3);
        }
        CheckUnDoRedoButtonsStatus();
    }

    public void Redo()
    {
        if (count == pool.Count)
            return;

        // Redo applies the step at the cursor again, so a fill brings back its own colour and
        // order.
        Element element = pool[count];
        count++;
        if (element.type == Element.EType.Object)
            element.transform.gameObject.SetActive(true);
        else
            SetBgColor(element.color, element.sortingOrder);
        CheckUnDoRedoButtonsStatus();
    }

    public void CheckUnDoRedoButtonsStatus()
    {
        SetButtonInteractable("UndoButton", count > 0);
        SetButtonInteractable("RedoButton", count < pool.Count);
    }

    private void SetBgColor(Color color, int sortingOrder)
    {
        GameManager gameManager = FindObjectOfType<GameManager>();
        gameManager.setBgcolor(Character.currentCharacterIndex, new GameManager.ColorInfo(color, sortingOrder));
        gameManager.SetCharacterOrder();
        gameManager.SetCharacterOrderColor();
    }

    private static void SetButtonInteractable(string buttonName, bool interactable)
    {
        // A button that is not found is skipped, so the pool works in scenes that lack these
        // buttons.
        GameObject button = GameObject.Find(buttonName);
        if (button != null)
            button.GetComponent<Button>().interactable = interactable;
    }
}
