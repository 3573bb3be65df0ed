using UnityEngine;

public class DeleteTime : MonoBehaviour
{
    public int destroyTime = 2;
    // Start is called before the first frame update
    private void Start()
    {
        // Scheduled once at Start; later changes to destroyTime are ignored.
        Destroy(this.gameObject, destroyTime);
    }
}
