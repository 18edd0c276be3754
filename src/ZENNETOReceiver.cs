/*
 * Turns what the server sends into scene changes. onConnected stores the game's shader parameters
 * file and refreshes localisations. onInitalSceneReceived reads ObjectModifications one after
 * another from a byte array, creates each GameObject or component in the ReceiverUtils registries
 * on first sight, applies its parameters and then loads the VR API. applyUpdate applies each later
 * packet's object changes, global settings and orders. Objects are created on demand by id, so a
 * component's id also names the GameObject that carries it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using ZENNETO.Core;
using ZENNETO.Models;
using ZENNETO.Params;
using ZENNETO.Utils;

/*
 * Applique au client ce que le serveur envoie : les informations du jeu, la scène initiale
 * (une suite d'ObjectModification) puis les paquets de mise à jour.
 */
public class ZENNETOReceiver : ZENNETOReceiverListener
{
    private readonly GameScreen gameScreen;

    public ZENNETOReceiver(GameScreen gameScreen)
    {
        this.gameScreen = gameScreen;
    }

    // Identifiant du jeu puis texte de son fichier ShaderParams
    public void onConnected(byte[] datas)
    {
        int index = 0;
        string gameId = ByteUtils.byteToString(datas, ref index);
        // The second string follows the id in the same buffer, so it is read with the same index,
        // which the first read has moved past the id.
        File.WriteAllText(Application.persistentDataPath + "/" + PathUtils.FILE_SHADER_PARAMS, ByteUtils.byteToString(datas, ref index));
        PropertiesUtils.propertiesList = null;
        Localisation.updateLocalisations(gameId, Localisation.translateAllAssets);
    }

    public void onInitalSceneReceived(byte[] bytesArray, Action<bool, string> callback)
    {
        try
        {
            int index = 0;
            int count = 0;
            // Records are read until the buffer is used up, and each constructor call moves index
            // past one record. A record whose length is misread therefore shifts every later one.
            while (index < bytesArray.Length)
            {
                ObjectModification objectModification = new ObjectModification(bytesArray, ref index);
                int id = objectModification.IdObject;
                switch (objectModification.TypeUpdate)
                {
                    case UpdateObject.GAMEOBJECT: getGameObject(id); break;
                    // Materials are not components, so they get no GameObject and only need a
                    // registry entry.
                    case UpdateObject.MATERIAL: if (!ReceiverUtils.materials.ContainsKey(id)) ReceiverUtils.materials[id] = new Material(); break;
                    case UpdateObject.LIGHT: addComponent(ReceiverUtils.lights, id); break;
                    case UpdateObject.TEXTMESH: addComponent(ReceiverUtils.textMeshes, id); break;
                    case UpdateObject.UITEXT: addComponent(ReceiverUtils.texts, id); break;
                    case UpdateObject.UIIMAGE: addComponent(ReceiverUtils.images, id); break;
                    case UpdateObject.CANVASGROUP: addComponent(ReceiverUtils.canvasGroups, id); break;
                    case UpdateObject.VIDEOPLAYER: addComponent(ReceiverUtils.videoPlayers, id); break;
                    // A particle system carries extra bytes after its record, so this branch reads
                    // them itself and advances index before the next record is parsed.
                    case UpdateObject.PARTICLE_SYSTEM:
                        // The renderer is added only when the system is new, so a repeated record
                        // for the same id does not add a second one.
                        if (addComponent(ReceiverUtils.particuleSystems, id))
                        {
                            getGameObject(id).AddComponent<ParticleSystemRenderer>();
                        }
                        ParticulSystemReceiverUtils.receiveParticleSystem(bytesArray, ref index, ReceiverUtils.particuleSystems[id]);
                        break;
                }
                // CAMERA and any type not listed above create nothing here and go straight to
                // their updater.
                applyModification(objectModification);
                count++;
            }
            // Reached only when every record was read; an exception skips loading the VR API and
            // reports failure through the callback instead.
            ZENNETOHeadsetManager.loadVRApi();
            // The count is of records, not of distinct objects, so an id sent in two records
            // counts twice.
            callback(true, T.t("Nombre d'objets chargés") + ": " + count);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            callback(false, e.Message);
        }
    }

    public void applyUpdate(ZENNETOPacket packet)
    {
        foreach (ObjectModification objectModification in packet.ObjectModifications)
        {
            applyModification(objectModification);
        }
        foreach (GlobalModification globalModification in packet.GlobalModifications)
        {
            if (globalModification.UpdateGlobalParam == UpdateGlobal.CHANGE_INTERPOLATION_TIME)
            {
                // The payload holds an int in milliseconds, which InterpolatorManager uses for
                // every interpolation added or still running.
                InterpolatorManager.interpolationTime = ByteUtils.byteToInteger(globalModification.Payload);
            }
        }
        foreach (ZENNETO.Models.Order order in packet.Orders)
        {
            if (order.Type == ZENNETO.Params.Order.RECALIBRATE_GYRO)
            {
                // Recalibration sets the camera back to no local rotation.
                ClientCameraVR.transformStatic.localRotation = Quaternion.identity;
            }
            else if (order.Type == ZENNETO.Params.Order.RESTART_APP)
            {
                // RESTART_APP disconnects without a message; KICK_ALL_CLIENTS below also
                // disconnects but shows the reason as an error.
                gameScreen.disconnect();
            }
            else if (order.Type == ZENNETO.Params.Order.KICK_ALL_CLIENTS)
            {
                gameScreen.disconnect(T.t("Vous avez été déconnecté par le jeu"));
            }
        }
    }

    private static void applyModification(ObjectModification objectModification)
    {
        int id = objectModification.IdObject;
        foreach (UpdateParameter parameter in objectModification.getUpdateParameters())
        {
            byte[] payload = parameter.Payload;
            // The object's type, not the parameter, chooses the updater, so every parameter of one
            // modification goes to the same one.
            switch (objectModification.TypeUpdate)
            {
                case UpdateObject.GAMEOBJECT: ParamsUpdater.updateGameObject(payload, id, parameter.Type); break;
                case UpdateObject.LIGHT: ParamsUpdater.updateLight(payload, id, parameter.Type); break;
                case UpdateObject.CAMERA: ParamsUpdater.updateCamera(payload, id, parameter.Type); break;
                // Only materials also pass ExtraId on.
                case UpdateObject.MATERIAL: ParamsUpdater.updateMaterial(payload, id, parameter.Type, parameter.ExtraId); break;
                case UpdateObject.TEXTMESH: ParamsUpdater.updateTextMesh(payload, id, parameter.Type); break;
                case UpdateObject.PARTICLE_SYSTEM: ParamsUpdater.updateParticleSystem(payload, id, parameter.Type); break;
                case UpdateObject.UITEXT: ParamsUpdater.updateUIText(payload, id, parameter.Type); break;
                case UpdateObject.UIIMAGE: ParamsUpdater.updateUIImage(payload, id, parameter.Type); break;
                case UpdateObject.CANVASGROUP: ParamsUpdater.updateCanvasGroup(payload, id, parameter.Type); break;
                case UpdateObject.VIDEOPLAYER: ParamsUpdater.updateVideoPlayer(payload, id, parameter.Type); break;
            }
        }
    }

    private static GameObject getGameObject(int id)
    {
        if (!ReceiverUtils.gameobjects.ContainsKey(id))
        {
            // Created on first request, so an id first seen on a component record still gets its
            // GameObject.
            ReceiverUtils.gameobjects[id] = new GameObject("Objet " + id);
        }
        return ReceiverUtils.gameobjects[id];
    }

    // Ajoute le composant au GameObject de même identifiant s'il est nouveau
    private static bool addComponent<C>(Dictionary<int, C> components, int id) where C : Component, new()
    {
        // Returns false for an id already known, so callers can do one-time setup only for new
        // components; a second PARTICLE_SYSTEM record for id 7, for example, returns false.
        if (components.ContainsKey(id))
        {
            return false;
        }
        components[id] = getGameObject(id).AddComponent<C>();
        return true;
    }
}
