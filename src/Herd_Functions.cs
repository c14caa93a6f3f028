/*
 * Controls a herd of Rigidbody animals found under one parent object. Awake collects them once;
 * the other methods then show or hide them, place them at random or given spots, and report
 * whether they are gathered. Counting and the herd centre depend on the active flag of each
 * animal's TargetMovement_Controller, which the show, hide and SetRandomAnimalPositions methods
 * set. Hidden animals are parked at height 100 with gravity off and no velocity, and shown ones
 * drop back to their stored start height. The collection checks use physics overlap spheres
 * filtered to the animal or fence layer.
 */
using UnityEngine;

public class Herd_Functions : MonoBehaviour
{
    public GameObject herd;
    [SerializeField]
    private Rigidbody[] animals;
    /// <summary>
    /// Set only in Awake, so it counts hidden animals too and ignores children added later.
    /// </summary>
    private int num_animals;
    private static Vector3 herd_COM;

    /// <summary>
    /// Layer masks for OverlapSphere: bit 9 selects only the animal layer, and bit 11 only the
    /// fence layer.
    /// </summary>
    private int animal_layer = (1 << 9);
    private int fence_layer = (1 << 11);

    private void Awake()
    {

        // GetComponentsInChildren also returns a Rigidbody on the herd object itself and, by
        // default, skips inactive GameObjects.
        animals = herd.GetComponentsInChildren<Rigidbody>();
        
        num_animals = herd.GetComponentsInChildren<Rigidbody>().Length;
        herd_COM = Vector3.zero;
    }

    public int NumberOfAnimals()
    {
        return num_animals;
    }

    public int NumberOfActiveAnimals()
    {
        int numActive = 0;
        foreach (Rigidbody animal in animals)
        {
            // Each animal must carry a TargetMovement_Controller for this lookup to succeed.
            if (animal.GetComponent<TargetMovement_Controller>().active)
            {
                numActive++;
            }
        }
        return numActive;
    }

    public void DisplayAllAnimals(bool display)
    {
        if (display)
        {
            foreach (Rigidbody animal in animals)
            {
                // Showing restores only the y of initPos and keeps the current x and z, so an
                // animal placed while hidden appears at that spot.
                Vector3 initPos = animal.gameObject.GetComponent<TargetMovement_Controller>().initPos;
                animal.transform.position = new Vector3(animal.transform.position.x, initPos.y, animal.transform.position.z);

                animal.GetComponent<Rigidbody>().useGravity = true;
                animal.GetComponent<TargetMovement_Controller>().active = true;
            }
        }
        else
        {
            foreach (Rigidbody animal in animals)
            {
                // Hiding lifts the animal to y = 100 and turns gravity off so it stays there, with
                // velocities zeroed so it does not drift.
                animal.transform.position = new Vector3(animal.transform.position.x, 100, animal.transform.position.z);
                animal.velocity = Vector3.zero;
                animal.angularVelocity = Vector3.zero;

                animal.GetComponent<Rigidbody>().useGravity = false;
                animal.GetComponent<TargetMovement_Controller>().active = false;
            }
        }
    }

    public void DisplayAnimal(int animalNumber, bool display)
    {
        // Indices at or beyond the array length are ignored; otherwise the same show or hide steps
        // as DisplayAllAnimals apply to one animal.
        if (animalNumber < animals.Length)
        {
            Rigidbody animal = animals[animalNumber];
            if (display)
            {
                Vector3 initPos = animal.gameObject.GetComponent<TargetMovement_Controller>().initPos;
                animal.transform.position = new Vector3(animal.transform.position.x, initPos.y, animal.transform.position.z);

                animal.GetComponent<Rigidbody>().useGravity = true;
                animal.GetComponent<TargetMovement_Controller>().active = true;
            }
            else
            {
                animal.transform.position = new Vector3(animal.transform.position.x, 100, animal.transform.position.z);
                animal.velocity = Vector3.zero;
                animal.angularVelocity = Vector3.zero;

                animal.GetComponent<Rigidbody>().useGravity = false;
                animal.GetComponent<TargetMovement_Controller>().active = false;
            }
        }
    }

    public void SetRandomAnimalPositions(Vector3 minPosition, Vector3 maxPosition, float minInteranimalDistance)
    {
        Random.Range(-1, 2);
        // Each animal in turn draws x and z uniformly inside the rectangle, keeping its own y, and
        // redraws until no animal-layer collider lies within minInteranimalDistance of the sample.
        foreach (Rigidbody animal in animals)
        {
            bool isPossiblePosition = true;
            while (isPossiblePosition)
            {
                Vector3 randomPosition = new Vector3(Random.Range(minPosition.x, maxPosition.x), animal.transform.position.y, Random.Range(minPosition.z, maxPosition.z));
                Collider[] over_animals = Physics.OverlapSphere(randomPosition, minInteranimalDistance, animal_layer);
                if (over_animals.Length == 0)
                {
                    animal.velocity = Vector3.zero;
                    animal.angularVelocity = Vector3.zero;
                    animal.transform.position = randomPosition;

                    // Placed animals are left inactive with gravity off, so they need a display
                    // call before they count or fall.
                    animal.GetComponent<Rigidbody>().useGravity = false;
                    animal.GetComponent<TargetMovement_Controller>().active = false;

                    isPossiblePosition = false;
                }
            }
        }
    }

    /// <summary>
    /// Averages the positions of active animals only. Example: animals at (0,0,0) and (2,0,4) give
    /// (1,0,2). With none active it returns the zero vector.
    /// </summary>
    public Vector3 GetHerdCOM()
    {
        Vector3 COM = Vector3.zero;
        int activeNum = 0;
        foreach (Rigidbody animal in animals)
        {
            if (animal.GetComponent<TargetMovement_Controller>().active)
            {
                Vector3 animalPos = animal.GetComponent<Transform>().position;
                COM = new Vector3(COM.x + animalPos.x, COM.y + animalPos.y, COM.z + animalPos.z);
                activeNum++;
            }
        }

        if (activeNum > 0)
        {
            COM /= activeNum;
        }

        return COM;
    }

    public bool HerdCollected_InCom(float com_radius)
    {
        Vector3 midCOM = GetHerdCOM();
        Collider[] over_animals = Physics.OverlapSphere(midCOM, com_radius, animal_layer);
        Collider[] over_fences = Physics.OverlapSphere(midCOM, com_radius, fence_layer);
        // This compares against the Awake total, which includes hidden animals, so every animal
        // must overlap the sphere; for example, 4 of 5 gives false. Any fence collider inside the
        // same sphere also gives false.
        bool animalOverlap = (num_animals == over_animals.Length);
        bool collected = false;
        if (animalOverlap && over_fences.Length==0)
        {
            collected = true;
        }
        return collected;
    }

    public bool HerdCollected_InTarget(GameObject target)
    {

        bool collected = false;
        // Unlike HerdCollected_InCom, this uses the active count, and it returns false when no
        // animal is active.
        int num_animals = NumberOfActiveAnimals();
        if (num_animals > 0)
        {
            // The radius is half the target's world x scale, so a scale of 6 gives a radius of 3.
            Collider[] over_animals = Physics.OverlapSphere(target.transform.position, target.transform.lossyScale.x/2.0f, animal_layer);

            collected = (num_animals == over_animals.Length);
        }

        return collected;
    }

    public void MoveRandomAnimal(float min_seperation, float max_seperation)
    {
        // Picks one animal at random and moves it to a point dist away from the active-herd centre
        // at a random angle in the xz plane.
        Vector3 midCOM = GetHerdCOM();

        int rAnimal = Random.Range(0, animals.Length);
        Rigidbody animal = animals[rAnimal];

        Vector3 randomPosition = new Vector3();

        bool possiblePos = true;
        while (possiblePos)
        {
            float dist = Random.Range(min_seperation, max_seperation);
            float angle_around = Random.Range(-Mathf.PI, Mathf.PI);

            randomPosition = new Vector3(dist * Mathf.Cos(angle_around) + midCOM.x, animal.transform.position.y, dist* Mathf.Sin(angle_around) + midCOM.z);

            // Draws repeat until the point lies inside |x| < 0.7 and |z| < 0.35 about the world
            // origin. Example: centre (0.1,y,0), dist 0.5 and angle 0 give x 0.6 and z 0, which is
            // accepted.
            if (Mathf.Abs(randomPosition.x) < 0.7f && Mathf.Abs(randomPosition.z) < 0.35f)
            {
                possiblePos = false;
            }
        }

        animal.velocity = Vector3.zero;
        animal.angularVelocity = Vector3.zero;
        animal.transform.position = randomPosition;
    }

    public void MoveAnimalToRandomLocation(int animalNumber, Vector3 maxPosition, float min_seperation, float max_seperation)
    {
        Vector3 midCOM = GetHerdCOM();

        Rigidbody animal = animals[animalNumber];

        Vector3 randomPosition = new Vector3();

        bool possiblePos = true;
        while (possiblePos)
        {
            float dist = Random.Range(min_seperation, max_seperation);
            float angle_around = Random.Range(-Mathf.PI, Mathf.PI);

            randomPosition = new Vector3(dist * Mathf.Cos(angle_around) + midCOM.x, animal.transform.position.y, dist * Mathf.Sin(angle_around) + midCOM.z);

            // Same ring sampling as MoveRandomAnimal, but the accepted box is |x| < maxPosition.x
            // and |z| < maxPosition.z.
            if (Mathf.Abs(randomPosition.x) < maxPosition.x && Mathf.Abs(randomPosition.z) < maxPosition.z)
            {
                possiblePos = false;
            }
        }

        animal.velocity = Vector3.zero;
        animal.angularVelocity = Vector3.zero;
        animal.transform.position = randomPosition;
    }

    public void MoveAnimalToLocation(int animalNumber, Vector3 location)
    {
        Rigidbody animal = animals[animalNumber];
        Vector3 validLoc = location;
        // Keeps the animal's current height; only x and z come from location.
        validLoc.y = animal.transform.position.y;

        animal.velocity = Vector3.zero;
        animal.angularVelocity = Vector3.zero;
        animal.transform.position = validLoc;
    }
}
