/*
 * Every half second of real time, takes a census of all loaded Unity objects, counts textures,
 * audio clips, meshes, materials, game objects and components, and keeps the highest count seen
 * for each since start. Update builds the label strings that OnGUI draws when LetDestroy is false.
 * With DeltaSaveTextures on, Awake opens a text log. Each sample then compares the textures found
 * now with those remembered from before and writes the added and removed ones under a sample
 * number. OnDestroy closes that log.
 */
using System;
using UnityEngine;
using MTools;

public
class PrintTotalObjectInfo : MonoBehaviour
{
    /// <summary>
    /// Label text rebuilt on each sample and drawn by OnGUI; it stays empty until the first sample.
    /// </summary>
    private string mAll = string.Empty;
    private string mTextures = string.Empty;
    private string mAudioClips = string.Empty;
    private string mMeshes = string.Empty;
    private string mMaterial = string.Empty;
    private string mGameObject = string.Empty;
    private string mComponents = string.Empty;
    private string mArray = string.Empty;

    /// <summary>
    /// Peak values that only grow, so each holds the maximum seen over the component's lifetime.
    /// </summary>
    private int mAllHigh = 0;
    private int mTexturesHigh = 0;
    private int mAudioClipsHigh = 0;
    private int mMeshesHigh = 0;
    private int mMaterialHigh = 0;
    private int mGOHigh = 0;
    private int mComponentsHigh = 0;
    private int mArrayHigh = 0;

    /// <summary>
    /// Textures remembered from earlier samples; each delta pass updates it in place to match the
    /// latest sample.
    /// </summary>
    private MArray<Texture> mLastTextureArray = new MArray<Texture>(500);
    /// <summary>
    /// Textures collected during the current sample; it is cleared at the end of each delta pass.
    /// </summary>
    private MArray<Texture> mFrameTextureArray = new MArray<Texture>(500);

    public bool LetDestroy = true;
    public bool DeltaSaveTextures = false;
    private MBinaryWriter writer;
    /// <summary>
    /// Counts samples, not rendered frames: it advances once per half-second sample, and only while
    /// DeltaSaveTextures is on.
    /// </summary>
    private decimal mCurrentFrame = 0;

    /// <summary>
    /// Pending log entries for one sample; they are written only when something changed, and the
    /// list is then cleared.
    /// </summary>
    private MArray mPrintArray = new MArray(200);

    private

    void Awake()
    {
        // The object survives scene loads only when LetDestroy is false, which is also the only
        // case where OnGUI draws the labels.
        if(!LetDestroy)
        {
            DontDestroyOnLoad(this.gameObject);
        }

        // Starting the timer here makes the first sample come about half a second after Awake.
        mLastTime = Time.realtimeSinceStartup;

        if(DeltaSaveTextures)
        {
            // Any earlier log at this path is deleted, so each run starts with a fresh file.
            string path = ResourceUtils.GetWriteFilePath("TextureNames.txt", null, ResourceUtils.ResourcePathType.User);

            if(System.IO.File.Exists(path))
            {
                System.IO.File.Delete(path);
            }

            writer = new MBinaryWriter(path);
            mFrameTextureArray.clear();
        }
    }

    void OnDestroy()
    {
        // The writer exists only when DeltaSaveTextures was set during Awake.
        if(writer != null)
        {
            writer.Close();
        }
    }

    private float mLastTime = 0;
    void Update()
    {
        float curTime = Time.realtimeSinceStartup;

        // Real time is used, so sampling keeps the same rate even when timeScale is zero.
        if(curTime - mLastTime > 0.5f)
        {
            mLastTime = Time.realtimeSinceStartup;

            // FindObjectsOfTypeAll also returns assets and hidden objects, not only objects in
            // loaded scenes.
            UnityEngine.Object[] objects = Resources.FindObjectsOfTypeAll(typeof(UnityEngine.Object));
            int count = objects.Length;

            if(count > mAllHigh){mAllHigh = count;}

            mAll = ("All: " + count + " : High: " + mAllHigh);

            Type textureType = typeof(Texture);
            Type audioClipType = typeof(AudioClip);
            Type meshType = typeof(Mesh);
            Type materialType = typeof(Material);
            Type gameObjectType = typeof(GameObject);
            Type componentType = typeof(Component);

            int textureCount = 0;
            int audioClipCount = 0;
            int meshCount = 0;
            int materialCount = 0;
            int gameObjectCount = 0;
            int componentCount = 0;
            int arrayCount = 0;

            if(DeltaSaveTextures)
            {
                mCurrentFrame += 1;
            }

            for(int index = 0; index < count; index ++)
            {
                // Textures use IsSubclassOf, so any derived texture type counts. The other
                // categories match exact types only, so subclasses of Mesh or Material are not
                // counted.
                Type type = objects[index].GetType();

                if(type.IsSubclassOf(textureType))
                {
                    if(DeltaSaveTextures)
                    {
                        mFrameTextureArray.addObject((Texture)objects[index]);
                    }

                    textureCount ++;
                }
                else
                if(audioClipType == type)
                {
                    audioClipCount ++;
                }
                else
                if(meshType == type)
                {
                    meshCount ++;
                }
                else
                if(materialType == type)
                {
                    materialCount ++;
                }
                else
                if(gameObjectType == type)
                {
                    gameObjectCount ++;
                }

                // This check sits outside the else chain because components are a separate
                // category from the others.
                if(type.IsSubclassOf(componentType))
                {
                    componentCount ++;
                }
            }

            if(DeltaSaveTextures)
            {
                int lastCount = mLastTextureArray.count();
                int frameCount = mFrameTextureArray.count();
                bool print = false;

                // Pass one removes each remembered texture that is absent from this sample. index
                // and lastCount step back so the element shifted into the gap is not skipped. For
                // example, with three remembered textures and the second missing, index returns to
                // 1 and lastCount becomes 2.
                for(int index = 0; index < lastCount; index ++)
                {
                    bool find = false;
                    Texture lt = mLastTextureArray[index];

                    for(int ii = 0; ii < frameCount; ii ++)
                    {
                        if(lt == mFrameTextureArray[ii])
                        {
                            find = true;
                            break;
                        }
                    }

                    if(!find)
                    {
                        mLastTextureArray.removeObjectAtIndex(index);
                        index --;
                        lastCount --;
                        print = true;

                        // A destroyed texture's name can no longer be read.
                        mPrintArray.addObject(("Removed: Name: " + (lt != null ? lt.name : "(destroyed)") + "\n" + "Type: " + lt.GetType().Name + "\n"));
                    }
                }

                // Pass two appends each texture in this sample that is not already remembered. The
                // inner loop stops at lastCount, so new textures are compared only against those
                // kept from pass one.
                for(int index = 0; index < frameCount; index ++)
                {
                    bool find = false;
                    Texture ct = mFrameTextureArray[index];

                    for(int ii = 0; ii < lastCount; ii ++)
                    {
                        if(ct == mLastTextureArray[ii])
                        {
                            find = true;
                            break;
                        }
                    }

                    if(!find)
                    {
                        mLastTextureArray.addObject(ct);
                        print = true;

                        mPrintArray.addObject(("Added: Name: " + ct.name + "\n" + "Type: " + ct.GetType().Name + "\n"));
                    }
                }

                // A header with the sample number, then each entry, is written only for samples
                // where something was added or removed.
                if(print)
                {
                    writer.WriteRawString("Frame " + mCurrentFrame.ToString() + "\n-----------------------------------------------\n");

                    for(int index = 0; index < mPrintArray.count(); index ++)
                    {
                        writer.WriteRawString((string)mPrintArray.objectAtIndex(index));
                        writer.WriteRawString("-----------------------------------------------\n");
                    }
                }

                // Both lists are cleared on every delta pass, including passes that wrote nothing.
                mPrintArray.clear();
                mFrameTextureArray.clear();
            }

            if(textureCount > mTexturesHigh)
            {
                mTexturesHigh = textureCount;
            }

            if(audioClipCount > mAudioClipsHigh)
            {
                mAudioClipsHigh = audioClipCount;
            }

            if(meshCount > mMeshesHigh)
            {
                mMeshesHigh = meshCount;
            }

            if(materialCount > mMaterialHigh)
            {
                mMaterialHigh = materialCount;
            }

            if(gameObjectCount > mGOHigh)
            {
                mGOHigh = gameObjectCount;
            }

            if(componentCount > mComponentsHigh)
            {
                mComponentsHigh = componentCount;
            }

            if(arrayCount > mArrayHigh)
            {
                mArrayHigh = arrayCount;
            }

            mTextures       = ("Texture: "      + textureCount      + " : High: " + mTexturesHigh);
            mAudioClips     = ("AudioClips: "   + audioClipCount    + " : High: " + mAudioClipsHigh);
            mMeshes         = ("Meshes: "       + meshCount         + " : High: " + mMeshesHigh);
            mMaterial       = ("Materials: "    + materialCount     + " : High: " + mMaterialHigh);
            mGameObject     = ("GameObjects: "  + gameObjectCount   + " : High: " + mGOHigh);
            mComponents     = ("Components: "   + componentCount    + " : High: " + mComponentsHigh);
            mArray          = ("MArray: "       + arrayCount        + " : High: " + mArrayHigh);
        }
    }

    void OnGUI()
    {
        // Labels are drawn only when the object persists across scenes.
        if(LetDestroy)
        {
            return;
        }

        GUILayout.Label(mAll);
        GUILayout.Label(mTextures);
        GUILayout.Label(mAudioClips);
        GUILayout.Label(mMeshes);
        GUILayout.Label(mMaterial);
        GUILayout.Label(mGameObject);
        GUILayout.Label(mComponents);
        GUILayout.Label(mArray);
    }
}
