using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

public class VFXEffectManager
{
    //////////////////////////////////////////////////
    // Public Constants
    //////////////////////////////////////////////////

    public const int NO_ID = 99999999;
    
    ////////////////////////////////////////////////// 
    // Public Member Functions
    //////////////////////////////////////////////////

    // VFXEffectManager Interface
    //////////////////////////////
    public delegate float GetSimulationTimeDelegate();

    public static VFXEffectManager Instance
    {
        get 
        {
            if(s_Instance == null)
            {
                s_Instance = new VFXEffectManager();
            }
            return s_Instance; 
        }
    }
    
    public bool Initialize()
    {
        //Check if VFX object exists already
        GameObject vfxGameObject = GameObject.Find("VFX");

        // Rebuilds only on the first call or when the "VFX" object has gone, for example after a
        // scene load. Otherwise nothing changes, and true is always returned.
        if(!mInitialized ||
            vfxGameObject == null)
        {
            //Destroy old object, in case of scene reloading with an old object floating around.
            //If VFX game object exists delete it.
            if(vfxGameObject != null)
            {
                // Outside play mode in the editor, the deferred destroy is not allowed, so the
                // object is destroyed immediately.
                if(!Application.isPlaying
                    && Application.isEditor)
                {
                    GameObject.DestroyImmediate(vfxGameObject);
                }
                else
                {
                    GameObject.DestroyObject(vfxGameObject);
                }
            }
            
            // Create parent VFX game object.
            vfxGameObject = new GameObject("VFX");
            mVFXParentObject = vfxGameObject.transform;
            
            // The active and inactive emitter lists start empty. The desc and material caches are
            // replaced, so assets are loaded again on demand.
            mActiveEmitters = null;
            mInactiveEmitters = null;
            mMeshes = null;
            mTransforms = null;
            
            mEmitterDescs = new Dictionary<string, VFXEmitterDesc>();
            mMaterials = new Dictionary<string, Material>();
            
            
            mInitialized = true;
            
            // Sets the baseline for edit-mode frame times in Update, so the first edit-mode step
            // measures from this call.
            mEditorTime = Time.realtimeSinceStartup;
            
            mStringBuilder = new StringBuilder(1024);
            
            mBlendShader = Shader.Find("Red/VFX/Particle");
            mAddShader = Shader.Find("Red/VFX/ParticleAdd");
            mBlendStretchShader = Shader.Find("Red/VFX/ParticleVelStretch");
            mAddStretchShader = Shader.Find("Red/VFX/ParticleVelStretchAdd");
        }
        
        return  true;
    }
    
    public void Shutdown()
    {
        GameObject vfxGameObject = GameObject.Find("VFX");
        if(vfxGameObject != null)
        {
            if(!Application.isPlaying
                && Application.isEditor)
            {
                GameObject.DestroyImmediate(vfxGameObject);
            }
            else
            {
                GameObject.DestroyObject(vfxGameObject);
            }
        }
        
        // Clears the singleton. The next Instance access makes a new manager, which needs
        // Initialize before it plays anything.
        s_Instance = null;
    }

    public void Update(float dTime)
    {
        if(mInitialized)
        {
            if(Application.isPlaying)
            {
                if(mSimulationTimeDelegate == null)
                {
                    UpdateEmitters(dTime);
                }
                else
                {
                    // When set, the delegate's value replaces dTime entirely.
                    UpdateEmitters(mSimulationTimeDelegate());
                }
            }
            else
            {
                // In edit mode there is no game frame time, so the step is wall-clock time since
                // the last Update.
                float currentDTime = Time.realtimeSinceStartup - mEditorTime;
                mEditorTime = Time.realtimeSinceStartup;
                UpdateEmitters(currentDTime);
            }
        }
    }
    
    //PlayEmitterEffect
    // Play an emitter without a parent.
    //
    //Name: Name of desc to find create emitter for.
    //ID: ID to tag emitter with, should be unique(subsequent calls to KillEmitterBy id, etc use this ID)
    //Layer: Layer of the transform used for the emmitter.
    //Pos: Local Position of the emitter.
    //Delay: Delay in seconds to wait before creating the emitter.
    //FinishedDelegate: Function to call when emitter is complete.
    //DelegateArgs: Argument to pass to finished delegate.
    //Returns: A pointer to the emitter, in case the user wants to set custom delegate functions, etc.
    public VFXEmitter PlayEmitterEffect(string name, int id, string layer, Vector3 pos, float delay, VFXFinishedDelegate finishedDelegate, object delegateArg)
    {
        if(mInitialized)
        {
            return PlayEmitterEffect(name, id, layer, null, pos, Vector3.zero, delay, finishedDelegate, delegateArg);
        }
        return null;
    }
    
    //PlayEmitterEffect
    // Play an emitter without a parent.
    //
    //Name: Name of desc to find create emitter for.
    //ID: ID to tag emitter with, should be unique(subsequent calls to KillEmitterBy id, etc use this ID)
    //Layer: Layer of the transform used for the emmitter.
    //Pos: Local Position of the emitter.
    //Euler Angles: Euler angles of the meter.
    //Delay: Delay in seconds to wait before creating the emitter.
    //FinishedDelegate: Function to call when emitter is complete.
    //DelegateArgs: Argument to pass to finished delegate.
    //Returns: A pointer to the emitter, in case the user wants to set custom delegate functions, etc.
    public VFXEmitter PlayEmitterEffect(string name, int id, string layer, Vector3 pos, Vector3 eulerAngles, float delay, VFXFinishedDelegate finishedDelegate, object delegateArg)
    {
        if(mInitialized)
        {
            return PlayEmitterEffect(name, id, layer, null, pos, eulerAngles, delay, finishedDelegate, delegateArg);
        }
        return null;
    }

    //PlayEmitterEffect
    // Play an emitter with a parent object.
    //
    //Name: Name of desc to find create emitter for.
    //ID: ID to tag emitter with, should be unique(subsequent calls to KillEmitterBy id, etc use this ID)
    //Layer: Layer of the transform used for the emmitter.
    //ParentObj: Parent Object to attach to.
    //Delay: Delay in seconds to wait before creating the emitter.
    //FinishedDelegate: Function to call when emitter is complete.
    //DelegateArgs: Argument to pass to finished delegate.
    //Returns: A pointer to the emitter, in case the user wants to set custom delegate functions, etc.
    public VFXEmitter PlayEmitterEffect(string name, int id, string layer, GameObject parentObj, float delay, VFXFinishedDelegate finishedDelegate, object delegateArg)
    {
        if(mInitialized)
        {
            return PlayEmitterEffect(name, id, layer, parentObj, Vector3.zero, Vector3.zero, delay, finishedDelegate, delegateArg);
        }
        return null;
    }
    
    //KillEmitter
    // Finish an emitter, and kill it.  If immediate then all particles are immediatly destroyed.  Else they linger on
    //  with their ttl's until they expire.  Only non looping emitters will recieve this command.  Looping emitters
    //  have to recieve immediate kill commands.
    //
    //ID: ID of the emitter to kill.
    //Immediate: Should the particles be killed imediatly or should they linger?
    public void KillEmitter(int id, bool immediate)
    {
        if(mInitialized)
        {
            VFXEmitter curEmitter = mActiveEmitters;
            
            while(curEmitter != null)
            {
                // Every emitter with this id is told to die, not just the first. Each stays in the
                // active list until UpdateEmitters finds it no longer alive.
                if(curEmitter.Id == id)
                {
                    curEmitter.Kill(immediate);
                }
                curEmitter = curEmitter.Next;
            }
        }
    }

    public void UnloadEmitters(string name)
    {
        if(mInitialized)
        {
            if(mEmitterDescs.ContainsKey(name))
            {
                // Only the cache entry is dropped. Running emitters keep their desc, and the next
                // play reloads it from Resources.
                mEmitterDescs.Remove(name);
            }
        }
    }

    //ActivateAttractor
    // Adds an attractor to the system.  It attracts the emitters tagged with the given id.
    //
    //ID: Id to tag attractor with, to dictate what emitters it can influence.
    //Pos: Position of the attractor
    //Strength: Strength of the attractor
    //Damping: Damping of the attractor, how fast the attractions slows down with distance, relative to a 1m radius.
    public void ActivateAttractor(int id, Vector3 pos, float strength, float damping)
    {
        VFXAttractor attractor = GetVFXAttractor(id);
        
        if(attractor != null)
        {
            // An existing attractor is updated in place, so emitters already pointing at it see
            // the new values with no relinking.
            attractor.mPos = pos;
            attractor.mStrength = strength;
            attractor.mDamping = damping;
        }
        else
        {
            attractor = GetVFXAttractor();
            attractor.mId = id;
            attractor.mPos = pos;
            attractor.mStrength = strength;
            attractor.mDamping = damping;
            attractor.mNext = mActiveAttractors;
            mActiveAttractors = attractor;
            
            VFXEmitter curEmitter = mActiveEmitters;
            while(curEmitter != null)
            {
                // Emitters already playing with this id pick up the new attractor here. Emitters
                // started later get it in PlayEmitterEffect.
                if(curEmitter.Id == id)
                {
                    curEmitter.Attractor = attractor;
                }
                curEmitter = curEmitter.Next;
            }
        }
    }
    
    //DeactivateAttractors
    // Removes an attractor from the system if one exists, given an ID.
    //
    //ID: Id of the attractor to remove
    public void DeactivateAttractor(int id)
    {
        VFXAttractor current = mActiveAttractors;
        VFXAttractor prev = mActiveAttractors;
        
        while(current != null)
        {
            if(current.mId == id)
            {
                // Emitters drop their reference before the attractor goes back to the pool.
                // Otherwise they would keep following it after it is reused for another id.
                VFXEmitter curEmitter = mActiveEmitters;
                while(curEmitter != null)
                {
                    if(curEmitter.Id == id)
                    {
                        curEmitter.Attractor = null;
                    }
                    curEmitter = curEmitter.Next;
                }
                              
                // When prev equals current, the match is the list head, so mActiveAttractors has
                // to move. Only the first attractor with this id is removed before returning.
                if(current != prev)
                {
                    prev.mNext = current.mNext;
                    ReturnVFXAttractor(current);
                    current = prev.mNext;
                }
                else
                {
                    prev = current.mNext;
                    ReturnVFXAttractor(current);
                    current = prev;
                    mActiveAttractors = prev;
                }
                return;
            }
            
            prev = current;
            current = current.mNext;
        }
    }
    
    //SetSimulationTimeDelegate
    // Sets up the callback for VFXEffectManager to find out the simulation time.
    //
    //Delegate: Callback for VFXEffectManager to get simulation time, default uses dTime as passed into Update.
    public void SetSimulationTimeDelegate(GetSimulationTimeDelegate simulationTimeDelegate)
    {
        mSimulationTimeDelegate = simulationTimeDelegate;
    }

    // Data Preloading
    ///////////////////////////
    
    //GetParticle
    // Returns a particle, either from a cache of just allocates one.
    public VFXEmitter.VFXParticle GetParticle()
    {
        // Pops from a singly linked free list and allocates one when it is empty. The pool never
        // shrinks.
        if(mInactiveParticles == null)
        {
            mInactiveParticles = new VFXEmitter.VFXParticle();
            mInactiveParticles.mNext = null;
        }
        VFXEmitter.VFXParticle rv = mInactiveParticles;
        mInactiveParticles = mInactiveParticles.mNext;
        
        return rv;
    }
    
    //ReturnParticle
    // Returns the input particle back to its cache.
    public void ReturnParticle(VFXEmitter.VFXParticle particle)
    {
        // mNext is overwritten, so the particle must already be unlinked from any other list.
        particle.mNext = mInactiveParticles;
        mInactiveParticles = particle;
    }
    
    //GetInternalEmitterId
    // Returns an id that can't be used by external emitters (counts down from -1)
    public int GetInternalEmitterId()
    {
        // Post-decrement, so the first call returns -1, then -2 and so on. These never collide
        // with ids at zero or above.
        return mInternalEmitterId--;
    }
    
    // Used for getting the particle container to use with an given emitterDesc
    public VFXParticleContainer GetParticleContainer(VFXEmitterDesc desc)
    {
        // Containers are allocated new on every call and sized from the desc.
        VFXParticleContainer container = new VFXParticleContainer();
        container.Initialize(desc.MaxNumParticles, desc.ParticleFieldMask);
        return container;
    }
    
    // Called when an emitter is being returned, so the manager can do whatever it wants with it's particle lists.
    public void ReturnParticleContainer(VFXParticleContainer container)
    {
    }
    
    //PushEmitterDescChangesToEmitters
    // Used for live modification of a desc.
    public void PushEmitterDescChangesToEmitters(string name)
    {
        if(mInitialized
            && !string.IsNullOrEmpty(name)
            && mEmitterDescs.ContainsKey(name))
        {
            // The old desc leaves the cache before the reload. If the load fails, the name is no
            // longer cached and running emitters keep the old desc.
            mEmitterDescs.Remove(name);
            mStringBuilder.Length = 0;
            mStringBuilder.Append("VFX/Emitters/");
            mStringBuilder.Append(name);
            VFXEmitterDesc newEmitterDesc = Resources.Load<VFXEmitterDesc>(mStringBuilder.ToString());
            if(newEmitterDesc)
            {
                newEmitterDesc.CalculateMaxParticleCountAndFieldMask();
                newEmitterDesc.DescName = name;
                mEmitterDescs.Add(name, newEmitterDesc);
                
                // Assign new desc to all emitters of that name.
                VFXEmitter curEmitter = mActiveEmitters;
                while(curEmitter != null)
                {
                    // Emitters are matched by the DescName on their current desc, which is the
                    // cache key set at load.
                    if(curEmitter.EmitterDesc.DescName == name)
                    {
                        curEmitter.EmitterDesc = newEmitterDesc;
                    }
                    curEmitter = curEmitter.Next;
                }
            }
        }
    }
    
    ////////////////////////////////////////////////// 
    // Private Member Functions
    //////////////////////////////////////////////////

    // Emitter Management
    /////////////////////
    //Implementation of the play emitter effect interface.
    private VFXEmitter PlayEmitterEffect(string name, int id, string layer, GameObject parentObj, Vector3 pos, Vector3 eulerAngles, float delay, VFXFinishedDelegate finishedDelegate, object delegateArg)
    {
        VFXEmitter rv = null;
        VFXEmitterDesc desc = GetEmitterDesc(name);
        if(desc != null)
        {
            rv = GetEmitter();

            //Get the transform
            rv.EmitterTransform = GetVFXTransform();
            
            //Initialize the Emitter
            rv.Initialize(desc, id, delay, finishedDelegate, delegateArg);
            
            //Get the mesh
            rv.EmitterMesh = GetMesh();
            rv.EmitterMesh.SetLayer(layer);
            
            //Parent the mesh to the transform if local space.
            if(rv.EmitterDesc.EmitSpace == VFXSpace.Local)
            {
                // Only local-space emitters carry their mesh along with the transform. Other
                // meshes stay under the VFX root, so their particles do not follow the emitter
                // after they are spawned.
                rv.EmitterMesh.ParentMeshToTransfrom(rv.EmitterTransform.mGameObject.transform);
            }
            
            //Parent the transform if desired.
            if(parentObj != null)
            {
                // Parenting happens before the position is set, so pos is read as local to
                // parentObj. Without a parent it is local to the VFX root.
                rv.EmitterTransform.mGameObject.transform.parent = parentObj.transform;
            }
            
            //Transform the object(pos and rot)
            rv.EmitterTransform.mGameObject.transform.Rotate(eulerAngles);
            rv.EmitterTransform.mGameObject.transform.localPosition = pos;
            
            //Set up the material
            rv.EmitterMesh.mGameObject.GetComponent<Renderer>().material = GetMaterial(rv.EmitterDesc.MaterialName, rv.EmitterDesc.BlendType, (rv.EmitterDesc.VelStretch > 0.0f? true : false));
            
            //Set up the attractor, if one exists.
            VFXAttractor attractor = GetVFXAttractor(id);
            if(attractor != null)
            {
                rv.Attractor = attractor;
            }
            
            //Add new emitter to the active list.
            rv.Next = mActiveEmitters;
            mActiveEmitters = rv;
        }
        else
        {
            // When the desc cannot be found, no emitter is made, the finished callback runs at
            // once and null is returned. Callers waiting on the callback are still released.
            if(finishedDelegate != null)
            {
                finishedDelegate(delegateArg);
            }
        }

        return rv;
    }
    
    // Runs the update on all the active emitters(and the particles they own).  Returns them to the cache if they are expired.
    private void UpdateEmitters(float dtime)
    {
        VFXEmitter current = mActiveEmitters;
        VFXEmitter prev = mActiveEmitters;
        
        while(current != null)
        {
            current.UpdateEmitter(dtime);
            if(current.IsAlive())
            {
                prev = current;
                current = current.Next;
            }
            else
            {
                // Finish runs while the emitter still owns its mesh and transform. ReturnEmitter
                // strips both right after.
                current.Finish();
                //Remove from this list.
                if(current != prev)
                {
                    prev.Next = current.Next;
                    ReturnEmitter(current);
                    current = prev.Next;
                }
                else
                {
                    prev = current.Next;
                    ReturnEmitter(current);
                    current = prev;
                    mActiveEmitters = prev;
                }
            }
        }
    }
    
    // Updates the desc cache with a desc
    private VFXEmitterDesc GetEmitterDesc(string name)
    {
        if(!string.IsNullOrEmpty(name))
        {
            // Descs load from "VFX/Emitters/<name>", so "Smoke" loads "VFX/Emitters/Smoke". A
            // missing asset is not cached and is looked up again on every play.
            if(!mEmitterDescs.ContainsKey(name))
            {
                mStringBuilder.Length = 0;
                mStringBuilder.Append("VFX/Emitters/");
                mStringBuilder.Append(name);
                VFXEmitterDesc newEmitterDesc = Resources.Load<VFXEmitterDesc>(mStringBuilder.ToString());
                if(newEmitterDesc)
                {
                    // The particle count and field mask are computed once per load.
                    // GetParticleContainer sizes containers from them.
                    newEmitterDesc.CalculateMaxParticleCountAndFieldMask();
                    newEmitterDesc.DescName = name;
                    mEmitterDescs.Add(name, newEmitterDesc);
                }
            }
            
            if(mEmitterDescs.ContainsKey(name))
            {
                return mEmitterDescs[name];
            }
            else
            {
                return null;
            }
        }
        
        return null;
    }

    // Returns a emitter from cache or creates a new one.
    private VFXEmitter GetEmitter()
    {
        // Same free-list pattern as particles. A new emitter is created only when the pool is
        // empty.
        if(mInactiveEmitters == null)
        {
            mInactiveEmitters = new VFXEmitter();
            mInactiveEmitters.Next = null;
        }
        VFXEmitter rv = mInactiveEmitters;
        mInactiveEmitters = mInactiveEmitters.Next;
        
        return rv;
    }

    // Returns an emitter back to the cache
    private void ReturnEmitter(VFXEmitter emitter)
    {
        // The mesh and transform go back to their own pools, so the pooled emitter holds no scene
        // objects.
        ReturnMesh(emitter.EmitterMesh);
        emitter.EmitterMesh = null;
        ReturnVFXTransform(emitter.EmitterTransform);
        emitter.EmitterTransform = null;
        emitter.Next = mInactiveEmitters;
        mInactiveEmitters = emitter;
    }
    
    // Mesh Management
    ///////////////////////
    // Returns a mesh from cache or creates a new one.
    private VFXMesh GetMesh()
    {
        if(mMeshes == null)
        {
            // A new mesh starts under the VFX root.
            mMeshes = new VFXMesh();
            mMeshes.Initialize();
            mMeshes.ParentMeshToTransfrom(mVFXParentObject);
            mMeshes.mNext = null;
        }
        VFXMesh rv = mMeshes;
        mMeshes = mMeshes.mNext;
        
        // A mesh taken from the pool may have been under an emitter transform, so its local
        // placement is reset.
        rv.mGameObject.transform.localPosition = Vector3.zero;
        rv.mGameObject.transform.localRotation = Quaternion.identity;
        
        return rv;
    }

    // Returns a mesh back to the cache
    private void ReturnMesh(VFXMesh mesh)
    {
        // Reparenting to the root keeps pooled meshes alive if the old emitter transform or its
        // parent object is destroyed.
        mesh.ParentMeshToTransfrom(mVFXParentObject);
        mesh.mGameObject.SetActive(false);
        mesh.mNext = mMeshes;
        mMeshes = mesh;
    }
    
    // Transform Management
    ///////////////////////
    // Returns a transform from cache or creates a new one.
    private VFXTransform GetVFXTransform()
    {
        if(mTransforms == null)
        {
            mTransforms = new VFXTransform();
            mTransforms.mGameObject = new GameObject("VFXTransform");
            // Transforms are pooled apart from meshes, so one emitter never shares a transform
            // with another.
            mTransforms.mGameObject.transform.parent = mVFXParentObject;
            mTransforms.mNext = null;
        }
        VFXTransform rv = mTransforms;
        mTransforms = mTransforms.mNext;
        
        // Returned transforms keep their old pose, so position and rotation are reset on reuse.
        rv.mGameObject.transform.localPosition = Vector3.zero;
        rv.mGameObject.transform.localRotation = Quaternion.identity;
        
        return rv;
    }
    
    // Returns a transform back to the cache.
    private void ReturnVFXTransform(VFXTransform transform)
    {
        // Moves the transform back from any object it was attached to in PlayEmitterEffect.
        transform.mGameObject.transform.parent = mVFXParentObject;
        transform.mNext = mTransforms;
        mTransforms = transform;
    }
    
    // Attractor Management
    ///////////////////////
    // Used to get a new VFXAttractor, either from cache or creates a new one.
    private VFXAttractor GetVFXAttractor()
    {
        if(mInactiveAttractors == null)
        {
            mInactiveAttractors = new VFXAttractor();
            mInactiveAttractors.mNext = null;
        }
        VFXAttractor rv = mInactiveAttractors;
        mInactiveAttractors = mInactiveAttractors.mNext;
        
        return rv;
    }
    
    // Gets a VFXAttractors based on an id.
    private VFXAttractor GetVFXAttractor(int id)
    {
        VFXAttractor current = mActiveAttractors;
        while(current != null)
        {
            if(current.mId == id)
            {
                return current;
            }
            
            current = current.mNext;
        }
        return null;
    }

    // Returns an attractor back to the cache.
    //
    //Attractor: Attractor to return.
    private void ReturnVFXAttractor(VFXAttractor attractor)
    {
        attractor.mNext = mInactiveAttractors;
        mInactiveAttractors = attractor;
    }
    
    // Material Management
    ////////////////////////////
    // Gets the materials for blend/add, and for velocity stretch.
    private Material GetMaterial(string name, VFXEmitterDesc.VFXBlendType blendType, bool velocityStretch)
    {
        if(!string.IsNullOrEmpty(name))
        {
            mStringBuilder.Length = 0;
            mStringBuilder.Append(name);
            if(blendType == VFXEmitterDesc.VFXBlendType.Blend)
            {
                mStringBuilder.Append("_blend");
            }
            else
            {
                mStringBuilder.Append("_add");
            }
            
            if(velocityStretch)
            {
                mStringBuilder.Append("_stretch");
            }
            else
            {
                mStringBuilder.Append("_nostretch");
            }
            string nameOut = mStringBuilder.ToString();
            
            // Materials are cached by the suffixed name but loaded by the plain name. For example,
            // "Spark" with blend and stretch is stored as "Spark_blend_stretch": a copy of "Spark"
            // with the blend stretch shader. Each of the four variants is its own copy, and
            // entries are never removed.
            if(!mMaterials.ContainsKey(nameOut))
            {
                Material mat = Resources.Load<Material>(name);
                if(mat != null)
                {
                    Material newMat = (Material)new Material(mat);
                    newMat.name = nameOut;
                    
                    if(blendType == VFXEmitterDesc.VFXBlendType.Blend)
                    {
                        if(velocityStretch)
                        {
                            newMat.shader = mBlendStretchShader;
                        }
                        else
                        {
                            newMat.shader = mBlendShader;
                        }
                    }
                    else
                    {
                        if(velocityStretch)
                        {
                            newMat.shader = mAddStretchShader;
                        }
                        else
                        {
                            newMat.shader = mAddShader;
                        }
                    }
                    
                    mMaterials.Add(nameOut, newMat);
                }
            }

            Material result;
            // A failed load is not cached, so result is null and the load is tried again on the
            // next call.
            mMaterials.TryGetValue(nameOut, out result);
            return result;
        }
        else
        {
            return null;
        }
    }

    //////////////////////////////////////////////////
    // Member Variables
    //////////////////////////////////////////////////

    private static VFXEffectManager s_Instance;

    // Emitter Caches
    private VFXEmitter.VFXParticle mInactiveParticles;
    private VFXMesh mMeshes;
    /// <summary>
    /// Head of the active emitter list. New emitters are pushed at the front, so it runs newest
    /// first.
    /// </summary>
    private VFXEmitter mActiveEmitters;
    private VFXEmitter mInactiveEmitters;
    private VFXAttractor mActiveAttractors;
    private VFXAttractor mInactiveAttractors;

    // Emitter Description Cache
    private Dictionary<string, VFXEmitterDesc> mEmitterDescs;

    // Material Cache
    private Dictionary<string, Material> mMaterials;

    // Parent object to put all spawned emmitters under.
    private Transform mVFXParentObject;

    //Similar to meshes, separate lists so we don't have to worry about shared transforms.
    private VFXTransform mTransforms;

    /// <summary>
    /// Counts down for internal ids. See GetInternalEmitterId.
    /// </summary>
    private int mInternalEmitterId = -1;
    
    private bool mInitialized;
    
    private float mEditorTime;
    
    private StringBuilder mStringBuilder;    
    
    private GetSimulationTimeDelegate mSimulationTimeDelegate;
    
    private Shader mBlendShader;
    private Shader mAddShader;
    private Shader mBlendStretchShader;
    private Shader mAddStretchShader;
}
