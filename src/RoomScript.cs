/*
 * Relays the player's entering and leaving a room's trigger as an OnRoomChanged event carrying the
 * room index that RoomGenerator assigned through SetRoomIndex; isInBox is true on entry and false
 * on exit, and only colliders tagged "Player" count.
 */
using UnityEngine;
using System;
public class RoomScript : MonoBehaviour
{
    private int index;
    public event EventHandler<OnRoomChangedEventArgs> OnRoomChanged;
    public class OnRoomChangedEventArgs : EventArgs
    {
        public bool isInBox;
        public int index;
    }
    public void SetRoomIndex(int index)
    {
        this.index = index;
    }
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            OnRoomChanged?.Invoke(this, new OnRoomChangedEventArgs { isInBox = true, index = index });
        }
    }
    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            OnRoomChanged?.Invoke(this, new OnRoomChangedEventArgs { isInBox = false, index = index });
        }
    }
    public int GetRoomIndex()
    {
        return index;
    }
}
