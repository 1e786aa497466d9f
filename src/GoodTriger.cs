using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Counts the goods in the truck's bed and posts GoodChange at every change.
/// </summary>
public class GoodTriger : MonoBehaviour
{
    public int totleGoods;
    public List<Collider> goods = new List<Collider>();

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Goods")
        {
            goods.Add(other);
            totleGoods = goods.Count;
            NotificationCenter.DefaultCenter.PostNotification(this, "GoodChange");
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "Goods")
        {
            goods.Remove(other);
            totleGoods = goods.Count;
            NotificationCenter.DefaultCenter.PostNotification(this, "GoodChange");
        }
    }

    /// <summary>
    /// Parts the goods from the truck.
    /// </summary>
    public void FenLi()
    {
        foreach (Collider good in goods)
        {
            good.transform.parent = null;
        }
    }
}
