using UnityEngine;

namespace WelbeVel.IAP
{
    /// <summary>
    /// IProduct for the Product class.
    /// </summary>
    public interface IProduct
    {
        //Unique identifier for this product.
        string ID { get; set; }

        // Initializing the IProduct.
        void Initialize();
    }
}
