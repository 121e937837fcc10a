// Part of the stand-in for NGUI (a paid Unity UI asset no registry serves): ChatInput, NGUI's example script beside a text input.
using UnityEngine;

public class ChatInput : MonoBehaviour
{
}
