using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the HP bar and value; damage is taken through Killable, so this TakeDamage has no effect.
/// </summary>
public class PlayerHealth : MonoBehaviour
{
    public Image hpBarImage;
    public int playerHP;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void TakeDamage(int damage)
    {}
}
