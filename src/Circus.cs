/*
 * Keeps three animals in a fixed array. Each frame it feeds them on a timer, plays with any whose
 * happiness is below 5, and offers each one to the scene's trainer. Start fills the array slots by
 * type, and the play and training loops cast each slot back to that type. Because of this, the
 * slot order is a rule the rest of the code relies on.
 */
using UnityEngine;

public class Circus : MonoBehaviour
{
    /// <summary>
    /// Whole seconds of Time.time at the last feeding. It starts at 0, so the first feeding happens
    /// once Time.time reaches 10.
    /// </summary>
    int LastFeedTime;
    int TimeBetweenFeeding = 10;

    // Animals
    public class Animal
    {
        public void ReceiveFood()
        {
            // Eat food
        }
    }
    public class Dog : Animal
    {
        public int Happiness = 10;

        public void ThrowStick()
        {
            Happiness += 5;
        }
    }
    public class Cat : Animal
    {
        public int Happiness = 10;

        public void GiveMouseToy()
        {
            Happiness += 5;
        }
    }
    public class Elephant : Animal
    {
        public int Happiness = 10;

        public void GiveBall()
        {
            Happiness += 5;
        }
    }

    Dog Snoopy = new Dog();
    Cat Fluffy = new Cat();
    Elephant Carl = new Elephant();

    /// <summary>
    /// Slot 0 must hold the Dog, slot 1 the Cat and slot 2 the Elephant. Any other order makes the
    /// casts in PlayWithAnimals and TrainAnimals throw InvalidCastException.
    /// </summary>
    Animal[] Animals = new Animal[3];

    /// <summary>
    /// Unity runs Start before the first Update, so the array is filled before anything reads it.
    /// </summary>
    void Start()
    {
        Animals[0] = Snoopy;
        Animals[1] = Fluffy;
        Animals[2] = Carl;
    }

    void Update()
    {
        // LastFeedTime is updated here, so feeding happens once per interval.
        if(LastFeedTime + TimeBetweenFeeding <= Time.time)
        {
            FeedAnimals();
            // The cast drops the fraction. For example, feeding at Time.time 10.7 stores 10, so
            // the next feeding comes at Time.time 20, not 20.7.
            LastFeedTime = (int)Time.time;
        }

        PlayWithAnimals();

        TrainAnimals();
    }

    void FeedAnimals()
    {
        foreach (Animal animal in Animals)
        {
            animal.ReceiveFood();
        }
    }

    void PlayWithAnimals()
    {
        for(int i = 0; i < Animals.Length; i++)
        {
            if(i == 0)
            {
                Dog dog = (Dog)Animals[0];
                // Happiness starts at 10 and each play adds 5, so a play only happens after
                // happiness has fallen under 5.
                if(dog.Happiness < 5)
                {
                    dog.ThrowStick();
                }
            }
            if(i == 1)
            {
                Cat cat = (Cat)Animals[1];
                if (cat.Happiness < 5)
                {
                    cat.GiveMouseToy();
                }
            }
            if (i == 2)
            {
                Elephant elephant = (Elephant)Animals[2];
                if (elephant.Happiness < 5)
                {
                    elephant.GiveBall();
                }
            }

            if (i + 1 == Animals.Length)
            {
                // The last slot has been checked, so leave the loop.
                break;
            }
        }
    }

    void TrainAnimals()
    {
        for (int i = 0; i < Animals.Length; i++)
        {
            if (i == 0)
            {
                Dog dog = (Dog)Animals[0];
                // The trainer is found by the object name "Trainer" on every check. TrainAnimal
                // marks the trainer busy, and slots are checked in index order. So in any frame
                // the trainer takes at most one animal: the lowest slot reached while it is free.
                if(GameObject.Find("Trainer").GetComponent<Trainer>().Available)
                {
                    GameObject.Find("Trainer").GetComponent<Trainer>().TrainAnimal(dog);
                }
            }
            if (i == 1)
            {
                Cat cat = (Cat)Animals[1];
                if (GameObject.Find("Trainer").GetComponent<Trainer>().Available)
                {
                    GameObject.Find("Trainer").GetComponent<Trainer>().TrainAnimal(cat);
                }
            }
            if (i == 2)
            {
                Elephant elephant = (Elephant)Animals[2];
                if (GameObject.Find("Trainer").GetComponent<Trainer>().Available)
                {
                    GameObject.Find("Trainer").GetComponent<Trainer>().TrainAnimal(elephant);
                }
            }
        }
    }
}
