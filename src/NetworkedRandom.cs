using UnityEngine;
using System;

/// <summary>
/// Use this class if you are developing a multiplayer game and you want the same value of random numbers for both
/// players on the server and the clients. This class receives a message with a starting seed. When the server knows that
/// everyone is ready, it sends out a message telling everyone to reset their random number generators with the provided
/// seed. Since the algorithm is deterministic, if the server and clients all start off with the same seed, they will
/// generate the same sequence of random numbers.
/// </summary>
public class NetworkedRandom
{
    // STATIC DATA
    private const int kNumValues = 256;
    /// <summary>
    /// Fixed seed gives every peer the same table before the server's seed message arrives.
    /// </summary>
    private const int kSeed = 7094857;
    private static NetworkedRandom s_Instance;

    // PRIVATE
    private float[] mValues;
    private int mNextValue;

    // Constructor
    public NetworkedRandom() { }

    // PUBLIC PROPERTIES
    public static NetworkedRandom Instance
    {
        get
        {
            // Lazily created on first access; Initialize must still be called separately before
            // Value.
            if (s_Instance == null)
            {
                s_Instance = new NetworkedRandom();
            }
            return s_Instance;
        }
    }

    /// <summary>
    /// Builds the initial random value table and registers the handler for the seed message sent by the server.
    /// </summary>
    public void Initialize()
    {
        // Allocated once here; BuildRandomTable writes into this array and relies on it existing,
        // including when a seed message arrives later.
        mValues = new float[kNumValues];
        BuildRandomTable(kSeed);
        NetworkMessageManager.Instance.RegisterMessageHandler(600, new GenericIntMessage(), HandleSeedRandomMessage, null);
    }

    /// <summary>
    /// Call this function to get the next value in the table of random values
    /// </summary>
    public float Value()
    {
        // Throws if Initialize has not run, since mValues is only allocated there. Every call
        // consumes one slot, so peers stay in step only if they make the same calls in the same
        // order.
        float value = mValues[mNextValue];
        mNextValue++;
        // Wraps after 256 reads: the 257th call returns the same value as the first.
        if (mNextValue >= NetworkedRandom.kNumValues)
        {
            mNextValue = 0;
        }
        return value;
    }

    /// <summary>
    /// Call this function to reset the next value in the table to zero.
    /// </summary>
    public void Reset()
    {
        mNextValue = 0;
    }

    /// <summary>
    /// Handle the message sent from the Server when it knows that all clients are ready to go.
    /// </summary>
    private void HandleSeedRandomMessage(NetworkMessageBase message)
    {
        // The only bit of information we need from the message is a starting seed for building a table of random values.
        GenericIntMessage seedRandomMessage = (GenericIntMessage) message;

        // Build the random value table and set the next index to zero.
        BuildRandomTable(seedRandomMessage.mValue);
        // Rebuilding without rewinding would leave each peer at whatever index it had reached, so
        // identical tables would still give different sequences.
        mNextValue = 0;
    }

    /// <summary>
    /// Build a table of random values, seeding the UnityEngine.Random number generator from the seed provided
    /// </summary>
    private void BuildRandomTable(int seed)
    {
        // First, seed the UnityEngine.Random number generator on this client, so that the random value table will be built consistently on every
        // client so long as they all use the same seed.
        UnityEngine.Random.seed = seed;

        // Now build a table of random values.
        for (int index = 0; index < NetworkedRandom.kNumValues; index++)
        {
            // Fills slots in index order from one freshly seeded generator, so the same seed
            // yields the same 256 floats on every peer.
            mValues[index] = UnityEngine.Random.value;
        }

        // Now seed the Unity RNG on this client with the system timer, so that all of our future random values will be unique.
        UnityEngine.Random.seed = (int)DateTime.Now.Ticks;
    }
}
