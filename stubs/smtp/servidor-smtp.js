// Sustituto de un servidor SMTP para probar Utilidades.SendMail en esta máquina: escucha en 127.0.0.1, ofrece
// STARTTLS con el certificado que le dan, acepta AUTH LOGIN y PLAIN con cualquier usuario y clave no vacíos, y
// escribe cada mensaje recibido, tal como llega, en un archivo .eml de su carpeta de correos.
'use strict';

const fs = require('fs');
const path = require('path');
const { SMTPServer } = require('smtp-server');

const carpeta = process.env.SMTP_CARPETA || path.join(__dirname, 'correos');
fs.mkdirSync(carpeta, { recursive: true });

const servidor = new SMTPServer({
    key: fs.readFileSync(process.env.SMTP_CLAVE),
    cert: fs.readFileSync(process.env.SMTP_CERTIFICADO),
    // El SmtpClient de Mono solo negocia firmas y cifrados que Node ya no ofrece por omisión.
    ciphers: 'DEFAULT@SECLEVEL=0',
    minVersion: 'TLSv1',
    authMethods: ['LOGIN', 'PLAIN'],
    onAuth(auth, session, callback) {
        if (!auth.username || !auth.password) {
            return callback(new Error('Usuario o clave vacíos'));
        }
        callback(null, { user: auth.username });
    },
    onData(stream, session, callback) {
        const archivo = path.join(carpeta, `${Date.now()}-${session.id}.eml`);
        stream.pipe(fs.createWriteStream(archivo)).on('finish', () => callback());
    },
});

servidor.listen(Number(process.env.SMTP_PUERTO || 2525), '127.0.0.1');
