/*
 * A trainer that becomes busy for five seconds whenever it trains any animal, shown through
 * Available.
 */
using UnityEngine;

public class Trainer : MonoBehaviour
{
    public bool Available = true;

    public void TrainAnimal(Circus.Dog dog)
    {
        Available = false;
        // Invoke finds the method by its name string. Renaming BecomeAvailable would leave
        // Available false for good without any compile error.
        Invoke("BecomeAvailable", 5.0f);
    }

    public void TrainAnimal(Circus.Cat cat)
    {
        Available = false;
        Invoke("BecomeAvailable", 5.0f);
    }

    public void TrainAnimal(Circus.Elephant elephant)
    {
        Available = false;
        Invoke("BecomeAvailable", 5.0f);
    }

    void BecomeAvailable()
    {
        Available = true;
    }
}
