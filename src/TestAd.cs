/*
 * Declares an empty MonoBehaviour component with no fields or behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace TelvaBex
{
    public class TestAd : MonoBehaviour
    {
    }
}
