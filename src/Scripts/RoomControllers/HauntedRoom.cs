/*
 * Component whose Start and Update callbacks are empty, so it adds no behaviour.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;

public class HauntedRoom : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
