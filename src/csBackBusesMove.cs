using UnityEngine;

/// <summary>
/// 독도 데모씬 배경 차량 이동 코드
/// </summary>
public class csBackBusesMove : MonoBehaviour
{
    // Use this for initialization
    public void Start ()
    {
    }
    // Update is called once per frame
    void Update ()
    {
    }
}
